using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LocationManagement
{
    /// <summary>
    /// A place the player can be: its name (also the prefix of its save files), its scene, where
    /// the player appears in it and the heights of its floors and ceilings, lowest first.
    /// </summary>
    public class GameLocation
    {
        public string Name { get; private set; }
        public string SceneName { get; private set; }
        public Vector3 RespawnPosition { get; private set; }
        public List<float> FloorsData { get; private set; }
        public List<float> CeilingsData { get; private set; }

        public GameLocation(string name, JSONObject json)
        {
            Name = name;
            SceneName = json["scene"].str;
            RespawnPosition = json.GetVector3Field("respawn_position");
            FloorsData = MyJsonHelper.GetListJsonObjects(json, "floors_data").ConvertAll(height => (float) height.n);
            CeilingsData = MyJsonHelper.GetListJsonObjects(json, "ceilings_data").ConvertAll(height => (float) height.n);
        }
    }
}
