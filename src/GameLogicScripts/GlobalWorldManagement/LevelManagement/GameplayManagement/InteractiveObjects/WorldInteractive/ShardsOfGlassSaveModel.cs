/*
 * Holds the saved prefab name, position and rotation of a pile of glass shards and converts it to
 * and from a JSONObject under the keys prefab_name, position and rotation. The vacuum-cleaner
 * garbage also keeps its save state in this model.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive
{
    /// <summary>
    /// Данные объекта осколков стекла в игровом мире
    /// </summary>
    public class ShardsOfGlassSaveModel
    {
        #region Params
        public string PrefabName;
        public Vector3 Position;
        public Vector3 Rotation;
        #endregion

        /// <summary>
        /// Конструктор, если нужны только данные для записи в сейв
        /// </summary>
        public ShardsOfGlassSaveModel(JSONObject data = null)
        {
            // Without JSON the fields stay at their defaults and are set by the owner afterwards.
            if (data != null)
            {
                PrefabName = data.GetStringField("prefab_name");
                Position = data.GetVector3Field("position");
                Rotation = data.GetVector3Field("rotation");
            }
        }

        /// <summary>
        /// The keys mirror those read in the constructor, so the output loads back unchanged.
        /// </summary>
        public JSONObject GetSerializedJson()
        {
            JSONObject json = new JSONObject();
            json.AddField("prefab_name", PrefabName);
            json.AddVector3(Position, "position");
            json.AddVector3(Rotation, "rotation");
            return json;
        }
    }
}
