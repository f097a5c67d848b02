using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;

namespace GameLogicScripts.GameDataManagement.TemplateSystem
{
    /// <summary>
    /// A house as the data gives it: the location it stands at, the state its rooms are found in,
    /// and the price factors of its paid clean-ups.
    /// </summary>
    public class RealtyHouseTemplate
    {
        public string LocationName;
        public float AutoRemoveGarbageCoefficient;
        public float AutoClearDirtCoefficient;
        public List<RoomTemplate> RoomTemplates = new List<RoomTemplate>();

        public RealtyHouseTemplate(JSONObject json)
        {
            LocationName = json.GetStringField("location");
            AutoRemoveGarbageCoefficient = (float) json["auto_remove_garbage_coefficient"].n;
            AutoClearDirtCoefficient = (float) json["auto_clear_dirt_coefficient"].n;
            foreach (JSONObject room in json["rooms"].list)
            {
                RoomTemplates.Add(new RoomTemplate(room));
            }
        }
    }
}
