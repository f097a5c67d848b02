/*
 * Wraps a floor's InteractiveSurface for setup and saving. Both Initialize and
 * RestoreFromSaveModel first set the game object's layer to 9, then pass through to the surface.
 * SetParentRoom hands the room down to the surface. GetSaveModel returns a FloorSaveModel keyed by
 * UniqueId and refreshed with the surface's current state. FloorSaveModel reads and writes that
 * state as JSON under "floor_unique_id" and "surface". Reset finds or adds the surface component
 * in the editor and marks it as a floor.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects
{
	public class FloorController : MonoBehaviour
	{
		[SerializeField]
		private InteractiveSurface _interactiveSurface;
		public InteractiveSurface InteractiveSurface => _interactiveSurface;
		public RoomController ParentRoom { get; private set; }
		
		public string UniqueId;
		private FloorSaveModel _saveModel;

		public void Initialize()
		{
			InitializeMainData();
			InteractiveSurface.Initialize();
		}

		public void RestoreFromSaveModel(FloorSaveModel saveModel)
		{
			InitializeMainData();
			_saveModel = saveModel;
			
			InteractiveSurface.RestoreFromSaveModel(_saveModel.InteractiveSurfaceSaveModel);
		}

		public void SetParentRoom(RoomController parentRoom)
		{
			ParentRoom = parentRoom;
			_interactiveSurface.SetParentRoom(parentRoom);
		}

		/// <summary>
		/// The model is created once and then reused. After a restore it keeps the restored id
		/// rather than the UniqueId field. Surface data is replaced on every call.
		/// </summary>
		public FloorSaveModel GetSaveModel()
		{
			if (_saveModel == null)
			{
				_saveModel = new FloorSaveModel();
				_saveModel.UniqueId = UniqueId;
			}

			_saveModel.InteractiveSurfaceSaveModel = InteractiveSurface.GetSaveModel();
            
			return _saveModel;
		}

		private void InitializeMainData()
		{
			// Applied on both the fresh path and the restored path, so the layer is set whichever
			// way the floor starts.
			gameObject.layer = 9;
		}

		/// <summary>
		/// Unity calls Reset in the editor when the component is added or reset.
		/// </summary>
		private void Reset()
		{
			_interactiveSurface = GetComponent<InteractiveSurface>();
			if (InteractiveSurface == null)
			{
				_interactiveSurface = gameObject.AddComponent<InteractiveSurface>();
			}

			_interactiveSurface.BuildingPart = BuildingPart.Floor;
		}
	}

	public class FloorSaveModel
	{
		public string UniqueId;
		public InteractiveSurfaceSaveModel InteractiveSurfaceSaveModel;

		public FloorSaveModel(JSONObject data = null)
		{
			if (data != null)
			{
				// A missing id becomes an empty string, and a missing "surface" field leaves the
				// surface model null.
				UniqueId = MyJsonHelper.GetStringField(data, "floor_unique_id", string.Empty);
				if (data.HasField("surface"))
				{
					InteractiveSurfaceSaveModel = new InteractiveSurfaceSaveModel(data["surface"]);
				}
			}
		}

		public JSONObject GetSerializedJson()
		{
			JSONObject result = new JSONObject();
			result.AddField("floor_unique_id", UniqueId);
			// GetSaveModel sets InteractiveSurfaceSaveModel just before returning the model that
			// gets serialized.
			result.AddField("surface", InteractiveSurfaceSaveModel.GetSerializedJson());
			return result;
		}
	}
}
