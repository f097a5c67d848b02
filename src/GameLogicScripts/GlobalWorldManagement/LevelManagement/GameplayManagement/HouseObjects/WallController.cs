/*
 * Wraps one InteractiveSurface as a wall, forwarding initialization, save and restore, and the
 * parent room to that surface. WallSaveModel carries the wall's id plus the surface's save data to
 * and from JSON.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects
{
    public class WallController : MonoBehaviour
    {
        #region Public Variables

        /// <summary>
        /// Filled or created by Reset in the editor, and tagged there as a wall part.
        /// </summary>
        [SerializeField] private InteractiveSurface _interactiveSurface;

        public string UniqueId;

        #endregion


        #region Private Variables

        private WallSaveModel _saveModel;

        #endregion
        
        #region Public Properties
        
        public InteractiveSurface InteractiveSurface => _interactiveSurface;

        #endregion
        
        public RoomController ParentRoom { get; private set; }

        public void Initialize()
        {
            InteractiveSurface.Initialize();
        }

        public void RestoreFromSaveModel(WallSaveModel saveModel)
        {
            _saveModel = saveModel;
            InteractiveSurface.RestoreFromSaveModel(_saveModel.InteractiveSurfaceSaveModel);
        }

        /// <summary>
        /// Reuses the restored model when there is one, so its saved id survives; the surface data
        /// is refreshed on every call.
        /// </summary>
        public WallSaveModel GetSaveModel()
        {
            if (_saveModel == null)
            {
                _saveModel = new WallSaveModel();
                _saveModel.UniqueId = UniqueId;
            }
            _saveModel.InteractiveSurfaceSaveModel = InteractiveSurface.GetSaveModel();
            return _saveModel;
        }
        
        public void SetParentRoom(RoomController parent)
        {
            ParentRoom = parent;
            _interactiveSurface.SetParentRoom(parent);
        }

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor; it takes an
        /// existing InteractiveSurface on the same object or adds one.
        /// </summary>
        private void Reset()
        {
            _interactiveSurface = GetComponent<InteractiveSurface>();
            if (InteractiveSurface == null)
            {
                _interactiveSurface = gameObject.AddComponent<InteractiveSurface>();
            }
            _interactiveSurface.BuildingPart = BuildingPart.Wall;
        }
    }

    public class WallSaveModel
    {
        public string UniqueId;
        public InteractiveSurfaceSaveModel InteractiveSurfaceSaveModel;

        /// <summary>
        /// With no data the model stays empty, and without a "surface" field the surface model
        /// stays null.
        /// </summary>
        public WallSaveModel(JSONObject data = null)
        {
            if (data != null)
            {
                UniqueId = MyJsonHelper.GetStringField(data, "wall_unique_id");
                if (data.HasField("surface"))
                {
                    InteractiveSurfaceSaveModel = new InteractiveSurfaceSaveModel(data["surface"]);
                }
            }
        }

        public JSONObject GetSerializedJson()
        {
            var data = new JSONObject();
            data.AddField("wall_unique_id", UniqueId);
            data.AddField("surface", InteractiveSurfaceSaveModel.GetSerializedJson());
            return data;
        }
    }
}
