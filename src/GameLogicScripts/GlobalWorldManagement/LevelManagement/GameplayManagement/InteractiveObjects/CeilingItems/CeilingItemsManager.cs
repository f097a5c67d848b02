/*
 * Tracks the ceiling items currently placed in the scene and stores them with the scene's save
 * data. Initialize subscribes to ceiling-item update messages and registers with the scene
 * component saver, and ManualDestroy undoes both before destroying the object. Placed and Removed
 * messages keep _placedItems in step and mark the manager dirty. RestoreFromSaveData instantiates
 * saved items back into that list, and GetSaveData rebuilds the shared save model from it. The
 * same list feeds the comfort and cost totals and the per-room counts.
 */
using System;
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.Evaluators;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.DataManagement.SaveLoadManagement;
using CoreScripts.DataManagement.SaveLoadManagement.SaveSystem;
using GameLogicScripts.GameDataManagement.EventBusMessages;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.CeilingItems
{
    /// <summary>
	/// Class that handles with saving of placed <see cref="CeilingItemPlacedController"/>
	/// </summary>
    public class CeilingItemsManager : MonoBehaviour, ISavingGameLocationComponent, ISubscriber
    {
        /// <summary>
        /// Holds each controller at most once, because AddFurnitureItem and RemoveFurnitureItem
        /// check membership first.
        /// </summary>
        private readonly List<CeilingItemPlacedController> _placedItems = new List<CeilingItemPlacedController>();

        private bool _isDirty;
        
        /// <summary>
        /// Created either by RestoreFromSaveData or lazily by GetSaveModel, then reused and
        /// refilled on every save.
        /// </summary>
        private CeilingItemsManagerSaveModel _saveModel;
        /// <summary>
        /// Maps how many copies of one item are placed to a weight on that item's comfort; it is
        /// built in Initialize, so the comfort method needs Initialize to have run.
        /// </summary>
        private IEvaluator _evaluator;
        
        public void Initialize()
        {
            _evaluator = new SigmoidEvaluator(new Vector2(0f, 1f), new Vector2(1f, 0.5f), -0.539f);
            
            SubscribeToTopics();

            SaveLoadManager.Instance.SceneComponentSaver.AddComponentToSaveList(this);
        }

        public void ManualDestroy()
        {
            UnsubscribeFromTopics();

            SaveLoadManager.Instance.SceneComponentSaver.RemoveComponentFromSaveList(this);
            
            Destroy(gameObject);
        }

        public void RestoreFromSaveData()
        {
            // Empty or missing data means nothing was saved for this component, so no items are
            // restored.
            var savedData = SaveLoadManager.Instance.SceneComponentSaver.GetGameLocationComponent(this);
            if (string.IsNullOrEmpty(savedData))
            {
                return;
            }

            // Kept in _saveModel so that later saves reuse this instance instead of creating a new
            // one.
            _saveModel = new CeilingItemsManagerSaveModel(new JSONObject(savedData));
            var houseManager = LevelManager.Instance.GameplayManager.HouseManager;
            
            for (int i = 0, iMax = _saveModel.SaveModels.size; i < iMax; i++)
            {
                var saveModel = _saveModel.SaveModels[i];
                
                // The item's prefab must carry a CeilingItemPlacedController, since the result is
                // used without a null check.
                var item = PlaceItem(saveModel.Item);
                // An empty ParentRoomId restores the item with no room, and
                // GetPlacedItemCountInRoom then never counts it.
                item.RestoreFromSaveModel(saveModel,
                                          !string.IsNullOrEmpty(saveModel.ParentRoomId) ? houseManager.GetRoom(saveModel.ParentRoomId) : null);
                
                // Restored items are added directly rather than through a Placed message, so
                // restoring does not set the dirty flag.
                AddFurnitureItem(item);
            }
        }

        /// <summary>
        /// Adds to the caller's values instead of resetting them, so with no placed items both stay
        /// unchanged. Cost grows by every placed copy's shop price, while comfort grows once per
        /// distinct item.
        /// </summary>
        public void GetItemsComfortCoefficientAndTotalCost(ref float comfortCoefficient, ref int totalCost)
        {
            // Groups placed items by MainItem, relying on ItemBase equality and hashing.
            var sameCount = new Dictionary<ItemBase, int>();
            foreach (var placedItem in _placedItems)
            {
                totalCost += placedItem.MainItem.BaseProperties.ShopPrice.Value;
                
                if (sameCount.ContainsKey(placedItem.MainItem))
                {
                    sameCount[placedItem.MainItem] += 1;
                }
                else
                {
                    sameCount[placedItem.MainItem] = 1;
                }
            }
            
            foreach (var pair in sameCount)
            {
                // Copies are counted only up to 10: the count is clamped to 1..10 and mapped to
                // 0..1 by (n - 1) / 9. For example, 4 copies give 0.333 and 15 copies give 1. The
                // evaluator's result for that value scales the item's comfort coefficient once,
                // not once per copy.
                comfortCoefficient += _evaluator.Evaluate((Mathf.Clamp(pair.Value, 1, 10) - 1) / 9f) * pair.Key.BaseProperties.ComfortCoefficient;
            }
        }

        /// <summary>
        /// Returns number of specific items placed in specific room
        /// </summary>
        public int GetPlacedItemCountInRoom(ItemBase itemToFind, string roomId)
        {
            int result = 0;
            foreach (var placedItem in _placedItems)
            {
                // Items with no room never match; the room is matched by UniqueId and the item by
                // Equals.
                if (placedItem.ParentRoomController != null && placedItem.ParentRoomController.UniqueId == roomId && placedItem.MainItem.Equals(itemToFind))
                {
                    result++;
                }
            }

            return result;
        }

        #region Saving functionality

        /// <summary>
        /// Clears and refills the entries from the controllers currently listed, so the saved
        /// entries mirror _placedItems at the moment of saving.
        /// </summary>
        private CeilingItemsManagerSaveModel GetSaveModel()
        {
            if (_saveModel == null)
            {
                _saveModel = new CeilingItemsManagerSaveModel();
            }
            
            _saveModel.SaveModels.Clear();

            for (int i = 0, iMax = _placedItems.Count; i < iMax; i++)
            {
                _saveModel.SaveModels.Add(_placedItems[i].GetSaveModel());
            }
            
            return _saveModel;
        }

        public string GetComponentName()
        {
            return "ceiling_items_manager";
        }
        
        public string GetSaveData()
        {
            // Serializes the refreshed model; with no placed items the JSON has no item array at
            // all.
            return GetSaveModel().GetSerializedJson().ToString();
        }

        public bool IsDirty()
        {
            // Only SetDirty changes this flag; ReceiveMessage sets it, and nothing in this class
            // clears it.
            return _isDirty;
        }

        public void SetDirty(bool isDirty)
        {
            _isDirty = isDirty;
        }

        #endregion

        #region Event bus

        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            if (baseMessage.MessageType == Topic.CeilingItemUpdateEvents)
            {
                // The cast assumes every message on this topic is a CeilingItemUpdateMessage.
                var message = (CeilingItemUpdateMessage)baseMessage;

                if (message.UpdateType == CeilingItemUpdateType.Placed)
                {
                    AddFurnitureItem(message.CeilingItemPlacedController);
                }
                else if (message.UpdateType == CeilingItemUpdateType.Removed)
                {
                    RemoveFurnitureItem(message.CeilingItemPlacedController);
                }
                
                // Marks the manager dirty for every ceiling-item update, including types other
                // than Placed and Removed.
                SetDirty(true);
            }
        }

        private void SubscribeToTopics()
        {
            EventBus.Instance.Subscribe(Topic.CeilingItemUpdateEvents, this);
        }

        private void UnsubscribeFromTopics()
        {
            EventBus.Instance.Unsubscribe(Topic.CeilingItemUpdateEvents, this);
        }
        
        #endregion
        
        /// <summary>
        /// The Contains check keeps one entry per controller, so a repeated Placed message for a
        /// listed controller adds nothing.
        /// </summary>
        private void AddFurnitureItem(CeilingItemPlacedController ceilingItem)
        {
            if (!_placedItems.Contains(ceilingItem))
            {
                _placedItems.Add(ceilingItem);
            }
        }
        
        /// <summary>
        /// Removing a controller that is not listed does nothing.
        /// </summary>
        private void RemoveFurnitureItem(CeilingItemPlacedController ceilingItem)
        {
            if (_placedItems.Contains(ceilingItem))
            {
                _placedItems.Remove(ceilingItem);
            }
        }

        private CeilingItemPlacedController PlaceItem(ItemBase item)
        {
            // Instantiates the item's prefab through the resources manager and returns its ceiling
            // controller; the item's saved state is applied afterwards by RestoreFromSaveModel.
            var placedItem = AssetResourcesManager.InstantiateFromReferenceScaleSaving(item.PrefabsProperties.Prefab);
            return placedItem.GetComponent<CeilingItemPlacedController>();
        }
    }
}
