using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using GameLogicScripts.GameDataManagement.TemplateSystem;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.RealtyManagement
{
    /// <summary>
    /// The player's houses from the "RealtyHouses" reference, keyed by name, and the one he lives
    /// in.
    /// </summary>
    public class PlayerRealtyController
    {
        private readonly Dictionary<string, RealtyHouseController> _houses = new Dictionary<string, RealtyHouseController>();
        private string _currentHouseName;

        public void Initialize(JSONObject json)
        {
            foreach (var house in MyJsonHelper.ConvertToDictStringObject(json["houses"]))
            {
                _houses.Add(house.Key, new RealtyHouseController(new RealtyHouseTemplate(house.Value)));
            }

            _currentHouseName = json.GetStringField("current_house");
        }

        public List<RealtyHouseController> GetAllHouses()
        {
            return new List<RealtyHouseController>(_houses.Values);
        }

        /// <summary>
        /// Null when the player lives in none of the houses.
        /// </summary>
        public RealtyHouseController GetCurrentPlayerHouse()
        {
            RealtyHouseController house;
            return _houses.TryGetValue(_currentHouseName, out house) ? house : null;
        }
    }
}
