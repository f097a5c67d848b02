/*
 * Tracks the garbage objects and placed items in the outdoor yard, and saves and restores them
 * through the scene component saver. Initialize must run first. It fetches the grass manager,
 * registers this component for saving, subscribes to backyard item events and reads whether the
 * player is at work. RestoreFromSaveData then uses that work flag to decide whether to spawn fresh
 * garbage when no save data exists. Event bus messages keep the garbage and item lists in step
 * with objects destroyed, placed or removed elsewhere, and each tracked change sets the dirty flag
 * and asks the grass manager to refresh its tile info. GetSaveData rebuilds the save model from
 * the two lists on every call.
 */
using System.Collections;
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.DataManagement.SaveLoadManagement;
using CoreScripts.DataManagement.SaveLoadManagement.SaveSystem;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.RealtyManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects.SurfaceManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.BackyardItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.OutsideSpace
    {
    public class OutsideSpaceManager : MonoBehaviour, ISubscriber, ISavingGameLocationComponent
            {
            /// <summary>
            /// Supplies the yard's tile grid that garbage is counted against and placed on.
            /// </summary>
            [SerializeField]
            private TileSurfaceBaker _yardSurfaceBaker;
            /// <summary>
            /// Activated only when the player is at work; when unassigned it is left alone.
            /// </summary>
            [SerializeField]
            private GameObject _workBackyardItemsRoot;
            private const float GarbagePerSquare = 0.2f; // average garbage count per square meter
            
            private GrassManager _grassManager;
            /// <summary>
            /// Garbage spawned or restored by this manager. Entries leave it on DestroyGarbage
            /// messages or in ClearAllGarbage, and GetGarbageCount and GetSaveData read it.
            /// </summary>
            private readonly List<GarbageInteractive> _allGarbage = new List<GarbageInteractive>();
            /// <summary>
            /// Placed yard items; AddPlacedItem keeps it free of duplicates.
            /// </summary>
            private readonly List<BackyardItemPlacedController> _backyardItemPlaced = new List<BackyardItemPlacedController>();
        
            /// <summary>
            /// Set true after changes to garbage or items, and exposed through IsDirty and
            /// SetDirty.
            /// </summary>
            private bool _isDirty;
            /// <summary>
            /// The model parsed from save data, reused and refilled by GetSaveData. It stays null
            /// until RestoreFromSaveData or GetSaveData creates it.
            /// </summary>
            private OutsideSpaceSaveModel _saveModel;
            /// <summary>
            /// Cached once in Initialize. It suppresses default garbage and decides whether the
            /// work items root is shown.
            /// </summary>
            private bool _isWorkLocation;
            
            public void Initialize()
                {
                _grassManager = GlobalWorldController.Instance.LevelManager.GameplayManager.EnvironmentManager.GrassManager;
                // ManualDestroy removes this registration and the subscription below, so
                // Initialize and ManualDestroy must be called as a pair.
                SaveLoadManager.Instance.SceneComponentSaver.AddComponentToSaveList(this);
                SubscribeToTopics();
                // Read only here, and RestoreFromSaveData depends on it already being set when it
                // runs.
                _isWorkLocation = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerWorkController.IsOnWorkNow();
                if(_workBackyardItemsRoot != null)
                    _workBackyardItemsRoot.SetActive(_isWorkLocation);
                }

            public void ManualDestroy()
                {
                SaveLoadManager.Instance.SceneComponentSaver.RemoveComponentFromSaveList(this);
                UnsubscribeFromTopics();
                }
            
            public void RestoreFromSaveData()
                {
                // An empty or missing string means there is no stored state, which leads to the
                // default yard instead.
                string saveDataSerialized = SaveLoadManager.Instance.SceneComponentSaver.GetGameLocationComponent(this);
                if(!string.IsNullOrEmpty(saveDataSerialized))
                    {
                    // The parsed model is kept so GetSaveData can refill and reuse it.
                    _saveModel = new OutsideSpaceSaveModel(new JSONObject(saveDataSerialized));
                    
                    for (int i = 0; i < _saveModel.GarbageSaveModels.size; i++)
                        {
                        RestoreGarbageOnYard(_saveModel.GarbageSaveModels[i]);
                        }
                    for (int i = 0; i < _saveModel.BackyardItemSaveModels.size; i++)
                        {
                        RestoreBackyardItem(_saveModel.BackyardItemSaveModels[i]);
                        }
                    }
                else
                    {
                    InitializeDefault();
                    }
                }

            /// <summary>
            /// Yards away from work start fully dirty at coefficient 1.0; at the work location
            /// nothing is spawned.
            /// </summary>
            private void InitializeDefault()
                {
                // start dirty if there is no save data
                if(!_isWorkLocation)
                    SpawnGarbageOnYard(1.0f);
                }
            
            public int GetGarbageCount()
                {
                return _allGarbage.Count;
                }
            
            public void ClearAllGarbage()
                {
                // Walks backwards so RemoveAt never shifts an entry that is still to be visited.
                for (int i = _allGarbage.Count - 1; i >= 0; i--)
                    {
                    GarbageInteractive garbage = _allGarbage[i];
                    _allGarbage.RemoveAt(i);
                    Destroy(garbage.gameObject);
                    }
                // Refreshes grass tile info at once, whereas spawning waits three seconds before
                // doing so.
                UpdateGrassAfterChange();
                
                SetDirty(true);
                }
            
            public int GetNotTrimmedGrassCount()
                {
                // Reports zero when Initialize found no grass manager.
                return _grassManager != null ? _grassManager.GetNotTrimmedGrassCount() : 0;
                }
            
            public void TrimAllGrass()
                {
                if(_grassManager != null)
                    _grassManager.TrimAllGrass();
                }
            
            /// <summary>
            /// Adds the shop price of every placed item to itemsCost without resetting it first, so
            /// a caller can accumulate totals over several calls.
            /// </summary>
            public void GetItemsComfortCoefficientAndTotalCost(ref float itemsComfortCoeff, ref int itemsCost)
                {
                for (int i = 0; i < _backyardItemPlaced.Count; i++)
                    {
                    itemsCost += _backyardItemPlaced[i].MainItem.BaseProperties.ShopPrice.Value;
                    }
                }

            private void SpawnGarbageOnYard(float dirtyCoefficient)
                {
                // A zero or negative coefficient spawns nothing and starts no delayed grass
                // refresh.
                if (dirtyCoefficient <= 0)
                    return;

                TileGrid grid = _yardSurfaceBaker.GetGrid();
                // For example, a 23 square meter surface at coefficient 1 gives floor(23 * 0.2 *
                // 1) = 4 spawn attempts, and each attempt can still fail below.
                int garbageToSpawn = Mathf.FloorToInt(grid.GetSurfaceArea() * GarbagePerSquare * dirtyCoefficient);
                for (int i = 0; i < garbageToSpawn; i++)
                    {
                    string prefabName = GetGarbageName();
                    GameObject garbagePrefab = AssetResourcesManager.InstantiateFromReferenceScaleSaving(prefabName, gameObject);
                    GarbageInteractive garbage = garbagePrefab.GetComponent<GarbageInteractive>();

                    // The bounds diagonal serves as the object's size. A 1.3 diagonal on a 0.5
                    // step grid therefore needs ceil(2.6) = 3 tiles on each side.
                    float diameter = garbage.Bounds.size.magnitude;
                    int tilesCount = Mathf.CeilToInt(diameter / grid.Step);
                    // The grid is baked again on every attempt, and the area search uses this
                    // result rather than the grid read before the loop.
                    grid = _yardSurfaceBaker.BakeTiles(-5);
                    
                    List<Vector4> foundAreas = grid.FindArea(tilesCount, tilesCount);
                    if (foundAreas.Count > 0)
                        {
                        // Picks one fitting area at random. Its middle tile is x + z/2, y + w/2,
                        // so an area (4, 6, 3, 3) gives tile (5, 7) after truncation.
                        Vector4 tileInfo = foundAreas[Random.Range(0, foundAreas.Count)];
                        TileGrid.Tile center = grid.GetTile((int)(tileInfo.x + tileInfo.z / 2), (int)(tileInfo.y + tileInfo.w / 2));
                        Quaternion rotation = Random.rotationUniform;
                        // Shifts by half the diameter along the grid's Y axis and subtracts the
                        // rotated bounds center, so the bounds center, not the pivot, lands at
                        // that point.
                        garbagePrefab.transform.position = center.Center - grid.GetYAxis() * (diameter / 2) - rotation * garbage.Bounds.center;
                        garbagePrefab.transform.rotation = rotation;

                        garbage.Initialize(prefabName, "backyard");
                        _allGarbage.Add(garbage);
                        }
                    else
                        {
                        // When no free area fits, the instance is discarded, so fewer objects than
                        // garbageToSpawn may end up in the yard.
                        Destroy(garbage.gameObject);
                        }
                    }
                
                // The grass refresh and the dirty flag come three seconds later through
                // WaitAndUpdateGrass.
                StartCoroutine(WaitAndUpdateGrass());
                }

            /// <summary>
            /// Parents the instance under this object and applies the saved position and local
            /// rotation before handing the model back to the garbage component.
            /// </summary>
            private void RestoreGarbageOnYard(GarbageSaveModel saveModel)
                {
                GameObject garbagePrefab = AssetResourcesManager.InstantiateFromReferenceScaleSaving(saveModel.PrefabName, gameObject);
                garbagePrefab.transform.position = saveModel.Position;
                garbagePrefab.transform.localEulerAngles = saveModel.Rotation;
                GarbageInteractive garbage = garbagePrefab.GetComponent<GarbageInteractive>();

                garbage.SetSaveModel(saveModel, "backyard");
                _allGarbage.Add(garbage);
                }
            
            /// <summary>
            /// Instantiates the item prefab with no parent. The prefab must carry a
            /// BackyardItemPlacedController.
            /// </summary>
            private BackyardItemPlacedController PlaceItem(ItemBase item)
                {
                var itemPrefab = AssetResourcesManager.InstantiateFromReferenceScaleSaving(item.PrefabsProperties.Prefab, null);
                return itemPrefab.GetComponent<BackyardItemPlacedController>();
                }
            
            /// <summary>
            /// Skips items already tracked, so a repeated ItemPlaced message doesn't count an item
            /// twice.
            /// </summary>
            private void AddPlacedItem(BackyardItemPlacedController item)
                {
                if(!_backyardItemPlaced.Contains(item))
                    _backyardItemPlaced.Add(item);
                }
            
            /// <summary>
            /// Does nothing when the item isn't tracked.
            /// </summary>
            private void RemoveItem(BackyardItemPlacedController item)
                {
                _backyardItemPlaced.Remove(item);
                }
            
            private void RestoreBackyardItem(BackyardItemPlacedSaveModel saveModel)
                {
                BackyardItemPlacedController item = PlaceItem(saveModel.Item);
                item.RestoreFromSaveModel(saveModel);
                AddPlacedItem(item);
                }
            
            private IEnumerator WaitAndUpdateGrass()
                {
                yield return new WaitForSeconds(3.0f);
                UpdateGrassAfterChange();
                SetDirty(true);
                }

            /// <summary>
            /// Random.Range with int bounds excludes the upper bound, so the id runs from 0 to 13.
            /// Plank suffixes run from 1 to 4 and cardboard box suffixes from 1 to 2.
            /// </summary>
            private string GetGarbageName()
                {
                int propNameID = Random.Range(0, 14);
                switch (propNameID)
                    {
                    case 0:  return "OutsideGarbageBicyclePrefab";
                    case 1:  return "OutsideGarbageBlockPrefab";
                    // Even split between the two brick colours.
                    case 2:  return Random.value > 0.5f ? "OutsideGarbageBrickRedPrefab" : "OutsideGarbageBrickWhitePrefab";
                    case 3:  return "OutsideGarbageBucketPrefab";
                    case 4:  return "OutsideGarbageCementPrefab";
                    case 5:  return "OutsideGarbageFencePrefab";
                    case 6:  return "OutsideGarbageMattressPrefab";
                    case 7:  return "OutsideGarbagePalletPrefab";
                    case 8:  return "OutsideGarbagePlank" + Random.Range(1, 5) + "Prefab";
                    case 9:  return "OutsideGarbageRoofMetalPrefab";
                    case 10: return "OutsideGarbageTvPrefab";
                    case 11: return "OutsideGarbageWoodBoxPrefab";
                    case 12: return "OutsideGarbageBagePrefab";
                    case 13: return "OutsideGarbageCardboardBox" + Random.Range(1, 3) + "Prefab";
                    default: return "OutsideGarbageWoodBoxPrefab";
                    }
                }
            
            private void UpdateGrassAfterChange()
                {
                if (_grassManager != null)
                    {
                    _grassManager.UpdateTileInfoAsync();
                    }
                }
            
            public void ReceiveMessage(BaseEventBusMessage baseMessage)
                {
                if (baseMessage.MessageType == Topic.BackyardItemUpdateEvents)
                    {
                    if (baseMessage.MessageName == "DestroyGarbage")
                        {
                        // CustomData must be a GarbageInteractive or null here, because the
                        // explicit cast fails on any other type.
                        GarbageInteractive garbage = (GarbageInteractive)baseMessage.CustomData;
                        // Remove returns false for garbage this manager doesn't track, so only
                        // tracked garbage sets the dirty flag and refreshes grass.
                        if(garbage != null && _allGarbage.Remove(garbage))
                            {
                            SetDirty(true);
                            UpdateGrassAfterChange();
                            }
                        }
                    else
                        {
                        // Every message name other than DestroyGarbage is treated as an item
                        // message. Names besides ItemPlaced and ItemRemoved change no list but
                        // still set the dirty flag and refresh grass.
                        BackyardItemPlacedController item = (BackyardItemPlacedController)baseMessage.CustomData;
                        if (item != null)
                            {
                            if (baseMessage.MessageName == "ItemPlaced")
                                AddPlacedItem(item);
                            else if (baseMessage.MessageName == "ItemRemoved")
                                RemoveItem(item);
                            
                            SetDirty(true);
                            UpdateGrassAfterChange();
                            }
                        }
                    }
                }
            
            private void SubscribeToTopics()
                {
                EventBus.Instance.Subscribe(Topic.BackyardItemUpdateEvents, this);
                }

            private void UnsubscribeFromTopics()
                {
                EventBus.Instance.Unsubscribe(Topic.BackyardItemUpdateEvents, this);
                }

            public string GetComponentName()
                {
                return "outside_space_manager";
                }

            /// <summary>
            /// Creates a model when nothing was restored, then clears and refills both lists from
            /// the live objects, so the output always mirrors the current lists.
            /// </summary>
            public string GetSaveData()
                {
                if(_saveModel == null)
                    _saveModel = new OutsideSpaceSaveModel();
                
                _saveModel.GarbageSaveModels.Clear();
                for (int i = 0; i < _allGarbage.Count; i++)
                    {
                    _saveModel.GarbageSaveModels.Add(_allGarbage[i].GetSaveModel());
                    }
                
                _saveModel.BackyardItemSaveModels.Clear();
                for (int i = 0; i < _backyardItemPlaced.Count; i++)
                    {
                    _saveModel.BackyardItemSaveModels.Add(_backyardItemPlaced[i].GetSaveModel());
                    }
                
                return _saveModel.GetSerializedJson().ToString(false);
                }

            public bool IsDirty()
                {
                return _isDirty;
                }

            public void SetDirty(bool isDirty)
                {
                _isDirty = isDirty;
                }
            }
    }
