using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LocationManagement
{
    /// <summary>
    /// A place the player can be: its name (also the prefix of its save files), its scene and
    /// where the player appears in it.
    /// </summary>
    public class GameLocation
    {
        public string Name { get; private set; }
        public string SceneName { get; private set; }
        public Vector3 RespawnPosition { get; private set; }

        public GameLocation(string name, JSONObject json)
        {
            Name = name;
            SceneName = json["scene"].str;
            RespawnPosition = json.GetVector3Field("respawn_position");
        }
    }
}
