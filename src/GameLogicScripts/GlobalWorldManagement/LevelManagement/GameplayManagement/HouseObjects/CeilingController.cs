/*
 * Wraps a ceiling's InteractiveSurface for setup and saving. Initialize and RestoreFromSaveModel
 * pass through to the surface, and SetParentRoom hands the room down to it. GetSaveModel returns a
 * CeilingSaveModel keyed by UniqueId and refreshed with the surface's current state.
 * CeilingSaveModel reads and writes that state as JSON under "ceiling_unique_id" and "surface".
 * Reset finds or adds the surface component in the editor and marks it as a ceiling.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects
{
	public class CeilingController : MonoBehaviour
	{
		[SerializeField]
		private InteractiveSurface _interactiveSurface;
		public InteractiveSurface InteractiveSurface => _interactiveSurface;
		public RoomController ParentRoom { get; private set; }
		
		public string UniqueId;
		private CeilingSaveModel _saveModel;

		public void Initialize()
		{
			InteractiveSurface.Initialize();
		}

		public void RestoreFromSaveModel(CeilingSaveModel saveModel)
		{
			_saveModel = saveModel;
			
			InteractiveSurface.RestoreFromSaveModel(_saveModel.InteractiveSurfaceSaveModel);
		}

		/// <summary>
		/// The model is created once and then reused. After a restore it keeps the restored id
		/// rather than the UniqueId field. Surface data is replaced on every call.
		/// </summary>
		public CeilingSaveModel GetSaveModel()
		{
			if (_saveModel == null)
			{
				_saveModel = new CeilingSaveModel();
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
		/// Unity calls Reset in the editor when the component is added or reset.
		/// </summary>
		private void Reset()
		{
			_interactiveSurface = GetComponent<InteractiveSurface>();
			if (InteractiveSurface == null)
			{
				_interactiveSurface = gameObject.AddComponent<InteractiveSurface>();
			}

			_interactiveSurface.BuildingPart = BuildingPart.Ceiling;
		}
	}

	public class CeilingSaveModel
	{
		public string UniqueId;
		public InteractiveSurfaceSaveModel InteractiveSurfaceSaveModel;

		public CeilingSaveModel(JSONObject data = null)
		{
			if (data != null)
			{
				// A missing id becomes an empty string, and a missing "surface" field leaves the
				// surface model null.
				UniqueId = MyJsonHelper.GetStringField(data, "ceiling_unique_id", string.Empty);
				if (data.HasField("surface"))
				{
					InteractiveSurfaceSaveModel = new InteractiveSurfaceSaveModel(data["surface"]);
				}
			}
		}

		public JSONObject GetSerializedJson()
		{
			JSONObject result = new JSONObject();
			result.AddField("ceiling_unique_id", UniqueId);
			// GetSaveModel sets InteractiveSurfaceSaveModel just before returning the model that
			// gets serialized.
			result.AddField("surface", InteractiveSurfaceSaveModel.GetSerializedJson());
			return result;
		}
	}
}
