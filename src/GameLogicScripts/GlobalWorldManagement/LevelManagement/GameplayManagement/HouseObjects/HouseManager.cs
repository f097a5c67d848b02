/*
 * Owns every RoomController in the scene and saves and loads them as one location component named
 * "house_manager". Initialize subscribes to house events, collects the rooms and registers with
 * the scene saver. RestoreFromSaveData then follows one of two paths. With saved data, it restores
 * each room by id. Without it, it builds the rooms from the home house template or the current
 * work quest's template. Both paths destroy every NoPlaceableZone and mark the manager dirty.
 * Listed house events also set the dirty flag, which the saver reads through IsDirty before
 * calling GetSaveData.
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using CoreScripts.DataManagement.SaveLoadManagement;
using CoreScripts.DataManagement.SaveLoadManagement.SaveSystem;
using GameLogicScripts.GameDataManagement.TemplateSystem;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement.WorkQuestsManagement;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects
{
	/// <summary>
	/// Менеджер управления мусором всех комнат. В нем сохраняются все комнаты со всем мусором и пылью
	/// </summary>
	public class HouseManager : MonoBehaviour, ISavingGameLocationComponent, ISubscriber
	{
		/// <summary>
		/// Filled in Initialize and null before it, so Initialize must run before the restore or
		/// lookup methods.
		/// </summary>
		private List<RoomController> _allRooms;
		
		private HouseManagerSaveModel _saveModel;

		private bool _isDirty = false;
		/// <summary>
		/// Message names on the house topic that mean room state changed and needs saving.
		/// </summary>
		private readonly List<string> _saveTriggerNames;

		public HouseManager()
		{
			// Built in the constructor, so the list exists before any bus message can arrive.
			_saveTriggerNames = new List<string>()
			{
				"DestroyGarbage",
				"DestroyDirtySpot",
				"HoleClosed",
				"SurfaceChanged",
				"HoleDestroy",
				"RoomInitialized",
				"DestroyVacuumCleanerGarbage"
			};
		}
		
		public void Initialize()
		{
			SubscribeToTopics();
			// FindObjectsOfType returns only active objects, so inactive rooms are not managed.
			_allRooms = new List<RoomController>(FindObjectsOfType<RoomController>());
			
			SaveLoadManager.Instance.SceneComponentSaver.AddComponentToSaveList(this);
		}

		/// <summary>
		/// Every room is first initialized. Each template is then applied to the first room with a
		/// matching id. Rooms without a template stay plainly initialized, and templates without a
		/// room are skipped.
		/// </summary>
		private void InitializeDefaults()
		{
			foreach (RoomController room in _allRooms)
			{
				room.Initialize();
			}
			
			PlayerCurrentLocationManager playerLocation = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager;
			switch (playerLocation.CurrentLocationType)
			{
				case LocationType.Home:
				{
					RealtyHouseTemplate locationTemplate = playerLocation.PlayerRealtyController.GetCurrentPlayerHouse().GetTemplate();
					foreach (var houseRoomTemplate in locationTemplate.RoomTemplates)
					{
						foreach (RoomController room in _allRooms)
						{
							if (houseRoomTemplate.RoomId == room.UniqueId)
							{
								foreach (var roomSurface in houseRoomTemplate.SurfaceTemplates)
								{
									room.SetSurfaceState(roomSurface.Key, roomSurface.Value.SurfaceItem);
								}
                                    
								// The home branch passes false here and the work branch passes
								// true.
								room.SpawnFurnitureInRoom(houseRoomTemplate.Furniture, false);
								room.GenerateDirt(houseRoomTemplate.GarbageType, houseRoomTemplate.RoomDirt, houseRoomTemplate.RoomGarbage, houseRoomTemplate.CanCreateWallHoles);
								break;
							}
						}
					}
					// Location types other than Home and Work get only the room initialization
					// above.
					break;
				}
				case LocationType.Work:
				{
					foreach (WorkQuestModels.WorkQuestRoomTemplate houseRoomTemplate in playerLocation.PlayerQuestManager.CurrentQuest.QuestTemplate.RoomTemplates)
					{
						foreach (RoomController room in _allRooms)
						{
							if (houseRoomTemplate.RoomId == room.UniqueId)
							{
								foreach (var roomSurface in houseRoomTemplate.RoomTemplate.SurfaceTemplates)
								{
									room.SetSurfaceState(roomSurface.Key, roomSurface.Value.SurfaceItem);
								}
                                    
								room.SpawnFurnitureInRoom(houseRoomTemplate.RoomTemplate.Furniture, true);
								room.GenerateDirt(houseRoomTemplate.RoomTemplate.GarbageType, houseRoomTemplate.RoomTemplate.RoomDirt, houseRoomTemplate.RoomTemplate.RoomGarbage, houseRoomTemplate.RoomTemplate.CanCreateWallHoles);
								break;
							}
						}
					}
					break;
				}
			}

			DestroyNoPlaceZones();
			// Marks the fresh layout dirty, so the next save writes it.
			SetDirty(true);
		}

		public void ManualDestroy()
		{
			UnsubscribeFromTopics();
			SaveLoadManager.Instance.SceneComponentSaver.RemoveComponentFromSaveList(this);
			// Rooms are torn down in reverse order before the list is cleared.
			for (int i = _allRooms.Count - 1; i >= 0; i--)
			{
				_allRooms[i].ManualDestroy();
			}
			
			_allRooms.Clear();
			Destroy(gameObject);
		}

		public void RestoreFromSaveData()
		{
			// The returned string is parsed as JSON. A null or empty value means nothing was
			// saved, which leads to the default setup.
			string filePath = SaveLoadManager.Instance.SceneComponentSaver.GetGameLocationComponent(this);
			if (!string.IsNullOrEmpty(filePath))
			{
				_saveModel = new HouseManagerSaveModel(new JSONObject(filePath));
				
				DestroyNoPlaceZones();
				
				Dictionary<string, RoomSaveModel> roomSaveModelsDict = new Dictionary<string, RoomSaveModel>();
				
				foreach (RoomSaveModel roomSaveModel in _saveModel.RoomSaveModels)
				{
					// If two saved rooms share an id, the later entry wins.
					roomSaveModelsDict[roomSaveModel.RoomUniqueId] = roomSaveModel;
				}
				
				foreach (RoomController room in _allRooms)
				{
					if (roomSaveModelsDict.ContainsKey(room.UniqueId))
					{
						room.RestoreFromSaveModel(roomSaveModelsDict[room.UniqueId]);
					}
					else
					{
						// A room missing from the save is only initialized; no template is applied
						// to it.
						room.Initialize();
					}
				}
				
				SetDirty(true);
			}
			else
			{
				InitializeDefaults();
			}
		}

		private HouseManagerSaveModel GetSaveModel()
		{
			if (_saveModel == null)
			{
				_saveModel = new HouseManagerSaveModel();
			}

			// Rebuilt from the current rooms on every call, while the model object itself is
			// reused.
			_saveModel.RoomSaveModels.Clear();

			for (int i = 0, size = _allRooms.Count; i < size; i++)
			{
				_saveModel.RoomSaveModels.Add(_allRooms[i].GetSaveModel());
			}

			return _saveModel;
		}

		public RoomController GetRoom(string id)
		{
			foreach (RoomController room in _allRooms)
			{
				if (room.UniqueId == id)
				{
					return room;
				}
			}

			return null;
		}

		public List<RoomController> GetAllRooms()
		{
			// Returns the live list, so changes made by callers change the manager's rooms.
			return _allRooms;
		}

		#region NoPlaceableZone Functions

		private void DestroyNoPlaceZones()
		{
			NoPlaceableZone[] noPlaceableZones = FindObjectsOfType<NoPlaceableZone>();
			foreach (NoPlaceableZone noPlaceableZone in noPlaceableZones)
			{
				Destroy(noPlaceableZone.gameObject);
			}
		}

		#endregion
		
		
		#region ISavingGameLocationComponent Region

		public string GetComponentName()
		{
			return "house_manager";
		}

		public string GetSaveData()
		{
			return GetSaveModel().GetSerializedJson().ToString();
		}

		public bool IsDirty()
		{
			return _isDirty;
		}

		/// <summary>
		/// Every call inside this class passes true. Only an outside caller can clear the flag.
		/// </summary>
		public void SetDirty(bool isDirty)
		{
			_isDirty = isDirty;
		}

		#endregion

		#region EventSystem Region

		public void ReceiveMessage(BaseEventBusMessage baseMessage)
		{
			// Example: "HoleClosed" on the house topic sets the flag, while the same name on
			// another topic is ignored.
			if (baseMessage.MessageType == Topic.HouseEvents && _saveTriggerNames.Contains(baseMessage.MessageName))
			{
				SetDirty(true);
			}
		}

		private void SubscribeToTopics()
		{
			EventBus.Instance.Subscribe(Topic.HouseEvents, this);
		}

		private void UnsubscribeFromTopics()
		{
			EventBus.Instance.Unsubscribe(Topic.HouseEvents, this);
		}

		#endregion
	}

	public class HouseManagerSaveModel
	{
		public BetterList<RoomSaveModel> RoomSaveModels = new BetterList<RoomSaveModel>();

		public HouseManagerSaveModel(JSONObject saveData = null)
		{
			RoomSaveModels.Clear();

			if (saveData != null)
			{
				if (saveData.HasField("room_save_models"))
				{
					// Each array element becomes one RoomSaveModel, in saved order.
					List<JSONObject> roomsJson = saveData["room_save_models"].list;
					foreach (JSONObject obj in roomsJson)
					{
						RoomSaveModels.Add(new RoomSaveModel(obj));
					}
				}
			}
		}

		public JSONObject GetSerializedJson()
		{
			JSONObject result = new JSONObject();

			int saveModelsCount = RoomSaveModels.size;

			// With no rooms the field is left out, and the constructor then leaves the list empty,
			// so the round trip still matches.
			if (saveModelsCount > 0)
			{
				JSONObject roomsSerializedModels = new JSONObject(JSONObject.Type.ARRAY);
				for (int i = 0; i < saveModelsCount; i++)
				{
					roomsSerializedModels.Add(RoomSaveModels[i].GetSerializedJson());
				}

				result.AddField("room_save_models", roomsSerializedModels);
			}
			
			return result;
		}
	}
}
