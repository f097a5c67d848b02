/*
 * Tracks the surface-placed items of the current location, saves and restores them, and sums their
 * cost and comfort value. Initialize builds the comfort evaluator, subscribes to surface-placing
 * updates and registers with the scene saver. Placed and Removed messages then keep the list
 * current and mark it dirty. RestoreFromSaveData re-spawns each saved item, and GetSaveData
 * rebuilds the save model from the live list on every call.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.Evaluators;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.DataManagement.SaveLoadManagement;
using CoreScripts.DataManagement.SaveLoadManagement.SaveSystem;
using GameLogicScripts.GameDataManagement.EventBusMessages;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.SurfacePlacingItems
{
    public class SurfacePlacingItemsManager : MonoBehaviour, ISavingGameLocationComponent, ISubscriber
    {
        /// <summary>
        /// Add and Remove check membership first, so a controller appears at most once.
        /// </summary>
        private readonly List<SurfacePlacingItemPlacedController> _placedItems =
            new List<SurfacePlacingItemPlacedController>();

        /// <summary>
        /// In this class, only ReceiveMessage sets this true; RestoreFromSaveData leaves it
        /// unchanged.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// Reused between load and save; GetSaveModel clears and refills its list from the live
        /// controllers.
        /// </summary>
        private SurfacePlacingItemsManagerSaveModel _saveModel;

        private IEvaluator _evaluator;

        public void Initialize()
        {
            _evaluator = new SigmoidEvaluator(new Vector2(0f, 1f), new Vector2(1f, 0.5f), -0.539f);

            SubscribeToTopics();
            
            SaveLoadManager.Instance.SceneComponentSaver.AddComponentToSaveList(this);
        }
        
        /// <summary>
        /// Unsubscribes before destroying, so the event bus stops delivering messages to this
        /// object.
        /// </summary>
        public void ManualDestroy()
        {
            UnsubscribeFromTopics();
            
            Destroy(gameObject);
        }

        /// <summary>
        /// An empty or missing save string restores nothing. A saved item with an empty room id is
        /// restored with a null room.
        /// </summary>
        public void RestoreFromSaveData()
        {
            string data = SaveLoadManager.Instance.SceneComponentSaver.GetGameLocationComponent(this);
            if (!string.IsNullOrEmpty(data))
            {
                _saveModel = new SurfacePlacingItemsManagerSaveModel(new JSONObject(data));

                HouseManager houseManager = LevelManager.Instance.GameplayManager.HouseManager;

                for (int i = 0, count = _saveModel.SaveModels.size; i < count; i++)
                {
                    SurfacePlacingItemPlacedSaveModel saveModel = _saveModel.SaveModels[i];
                    SurfacePlacingItemPlacedController controller = PlaceItem(saveModel.Item);
                    controller.RestoreFromSaveModel(saveModel, !string.IsNullOrEmpty(saveModel.ParentRoomId)
                        ? houseManager.GetRoom(saveModel.ParentRoomId)
                        : null);

                    // Restored items publish no Placed message in this method, so they are added
                    // here directly; duplicates are ignored.
                    AddFurnitureItem(controller);
                 }
            }
        }
        
        /// <summary>
        /// Adds into the caller's values rather than resetting them. Cost sums each copy's shop
        /// price. Comfort is computed once per distinct item: its count, clamped to 1–10, maps to
        /// 0–1 (1 gives 0, 4 gives 3/9 ≈ 0.333, 10 or more gives 1). The evaluator's output is then
        /// scaled by the item's comfort coefficient.
        /// </summary>
        public void GetItemsComfortCoefficientAndTotalCost(ref float comfortCoefficient, ref int totalCost)
        {
            Dictionary<ItemBase, int> calculations =
                new Dictionary<ItemBase, int>();

            foreach (SurfacePlacingItemPlacedController placedItem in _placedItems)
            {
                totalCost += placedItem.MainItem.BaseProperties.ShopPrice.Value;

                if (calculations.ContainsKey(placedItem.MainItem))
                {
                    calculations[placedItem.MainItem] += 1;
                }
                else
                {
                    calculations[placedItem.MainItem] = 1;
                }
            }

            foreach (KeyValuePair<ItemBase, int> calculationPair in calculations)
            {
                comfortCoefficient += _evaluator.Evaluate((Mathf.Clamp(calculationPair.Value, 1, 10) - 1) / 9.0f) *
                                      calculationPair.Key.BaseProperties.ComfortCoefficient;
            }
        }

        #region get save data

        /// <summary>
        /// Creates the model on first save, then always overwrites its contents with the current
        /// controllers' save models.
        /// </summary>
        private SurfacePlacingItemsManagerSaveModel GetSaveModel()
        {
            if (_saveModel == null)
            {
                _saveModel = new SurfacePlacingItemsManagerSaveModel(null);
            }

            _saveModel.SaveModels.Clear();

            for (int i = 0, count = _placedItems.Count; i < count; i++)
            {
                _saveModel.SaveModels.Add(_placedItems[i].GetSaveModel());
            }
            return _saveModel;
        }

        /// <summary>
        /// Counts copies of one item whose parent room has the given id; items with no room never
        /// match.
        /// </summary>
        public int GetPlacedItemCountInRoom(GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement.ItemBase itemToFind, string roomId)
        {
            int foundCount = 0;
            foreach (SurfacePlacingItemPlacedController placedItem in _placedItems)
            {
                if ((placedItem.ParentRoomController != null) &&
                    (placedItem.ParentRoomController.UniqueId == roomId) && (placedItem.MainItem.Equals(itemToFind)))
                {
                    foundCount++;
                }
            }

            return foundCount;
        }
        #endregion

        #region ISavingGameLocationComponent implementation
        /// <summary>
        /// The current player location's name, for the scene saver.
        /// </summary>
        public string GetGameLocationName()
        {
            return GlobalWorldController.Instance.GetCurrentPlayerLocation().Name;
        }

        public string GetComponentName()
        {
            return "surface_placing_items_manager";
        }

        public string GetSaveData()
        {
            return GetSaveModel().GetSerializedJson().ToString();
        }

        public bool IsDirty()
        {
            return _isDirty;
        }

        public void SetDirty(bool isDirty)
        {
            _isDirty = isDirty;
        }
        #endregion
        
        #region ISubscriber implementation

        /// <summary>
        /// Any SurfacePlacingUpdateEvents message marks the data dirty, whatever its update type.
        /// </summary>
        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            if (baseMessage.MessageType == Topic.SurfacePlacingUpdateEvents)
            {
                SurfacePlacingUpdateMessage message = (SurfacePlacingUpdateMessage)baseMessage;
                if (message.UpdateType == SurfacePlacingeUpdateType.Placed)
                {
                    AddFurnitureItem(message.SurfacePlacingItemPlacedController);
                }
                else if (message.UpdateType == SurfacePlacingeUpdateType.Removed)
                {
                    RemoveFurnitureItem(message.SurfacePlacingItemPlacedController);
                }

                SetDirty(true);
            }
        }

        #endregion

        #region helper functions

        private void SubscribeToTopics()
        {
            EventBus.Instance.Subscribe(Topic.SurfacePlacingUpdateEvents, this);
        }

        private void UnsubscribeFromTopics()
        {
            EventBus.Instance.Unsubscribe(Topic.SurfacePlacingUpdateEvents, this);
        }

        private void AddFurnitureItem(SurfacePlacingItemPlacedController furnitureItem)
        {
            if (!_placedItems.Contains(furnitureItem))
            {
                _placedItems.Add(furnitureItem);
            }
        }

        private void RemoveFurnitureItem(SurfacePlacingItemPlacedController furnitureItem)
        {
            if (_placedItems.Contains(furnitureItem))
            {
                _placedItems.Remove(furnitureItem);
            }
        }

        /// <summary>
        /// Only instantiates the prefab and returns its controller. The caller must restore or
        /// initialize it and add it to the list.
        /// </summary>
        private SurfacePlacingItemPlacedController PlaceItem(ItemBase item)
        {
            GameObject go = AssetResourcesManager.InstantiateFromReferenceScaleSaving(
                item.PrefabsProperties.Prefab);

            SurfacePlacingItemPlacedController controller = go.GetComponent<SurfacePlacingItemPlacedController>();

            return controller;
        }

        #endregion
    }
}
