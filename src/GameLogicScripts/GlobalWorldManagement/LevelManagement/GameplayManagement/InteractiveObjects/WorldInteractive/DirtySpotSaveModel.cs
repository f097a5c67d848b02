/*
 * Holds the saved data of one dirty spot (surface id, prefab name, position, rotation and scale)
 * and converts it to and from a JSONObject under snake_case keys, so a model written by
 * GetSerializedJson reads back through the constructor.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive
{
    /// <summary>
    /// Данные объекта грязного пятно в игровом мире
    /// </summary>
    public class DirtySpotSaveModel
    {
        #region Params
        
        public string SurfaceId;
        public string PrefabName;
        public Vector3 Position;
        public Vector3 Rotation;
        public Vector3 Scale;
        #endregion

        /// <summary>
        /// Конструктор, если нужны только данные для записи в сейв
        /// </summary>
        public DirtySpotSaveModel(JSONObject data = null)
        {
            // With no JSON the fields keep their defaults (null strings, zero vectors), so a fresh
            // model is made this way and its fields are then filled in by hand.
            if (data != null)
            {
                SurfaceId = data.GetStringField("surface_id");
                PrefabName = data.GetStringField("prefab_name");
                Position = data.GetVector3Field("position");
                Rotation = data.GetVector3Field("rotation");
                Scale = data.GetVector3Field("scale");
            }
        }

        /// <summary>
        /// The keys must match those read in the constructor, or a saved spot loads back with empty
        /// fields.
        /// </summary>
        public JSONObject GetSerializedJson()
        {
            JSONObject json = new JSONObject();
            json.AddField("surface_id", SurfaceId);
            json.AddField("prefab_name", PrefabName);
            json.AddVector3(Position, "position");
            json.AddVector3(Rotation, "rotation");
            json.AddVector3(Scale, "scale");
            return json;
        }
    }
}
