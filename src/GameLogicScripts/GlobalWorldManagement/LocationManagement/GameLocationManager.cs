using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;

namespace GameLogicScripts.GlobalWorldManagement.LocationManagement
{
    /// <summary>
    /// All locations of the game, read from the "GameLocations" reference, keyed by name. The
    /// player starts at the home location.
    /// </summary>
    public class GameLocationManager
    {
        public Dictionary<string, GameLocation> GameLocations { get; private set; }
        public GameLocation CurrentLocation { get; set; }

        public void Initialize(JSONObject json)
        {
            GameLocations = new Dictionary<string, GameLocation>();
            foreach (var location in MyJsonHelper.ConvertToDictStringObject(json["locations"]))
            {
                GameLocations.Add(location.Key, new GameLocation(location.Key, location.Value));
            }

            CurrentLocation = GameLocations[json["home_location"].str];
        }
    }
}
