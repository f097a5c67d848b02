/*
 * Keeps the list of placed furniture for the current location and saves and restores it through
 * the scene component saver. The list is kept current by FurnitureUpdateEvents messages: Placed
 * adds, Removed removes, and every such message marks the save data dirty. On restore, each saved
 * entry is instantiated from its item prefab, given its saved state and room, and added directly,
 * without an event or dirty flag. It also derives totals from the list: summed shop price, a
 * comfort value that grows with diminishing weight per repeated item, and per-room counts.
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.Evaluators;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.DataManagement.SaveLoadManagement;
using CoreScripts.DataManagement.SaveLoadManagement.SaveSystem;
using GameLogicScripts.GameDataManagement.EventBusMessages;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.FurnitureItems
{
    public class FurnitureItemsManager : MonoBehaviour, ISavingGameLocationComponent, ISubscriber
    {
        private bool _isDirty;
        private FurnitureManagerSaveModel _saveModel;
        private IEvaluator _evaluator;

        private readonly List<FurnitureItemPlacedController> _placedItems = new List<FurnitureItemPlacedController>();

        public void Initialize()
        {
            // Curve used to weight how many copies of one item count towards comfort; its input is
            // in [0, 1].
            _evaluator = new SigmoidEvaluator(new Vector2(0, 1), new Vector2(1, 0.5f), -0.539f);
            
            SubscribeToTopics();
            // Registering with the saver lets it call GetSaveData and IsDirty; ManualDestroy
            // undoes both registrations.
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
            var saveString = SaveLoadManager.Instance.SceneComponentSaver.GetGameLocationComponent(this);
            if (!string.IsNullOrEmpty(saveString))
            {
                _saveModel = new FurnitureManagerSaveModel(new JSONObject(saveString));

                var houseManager = LevelManager.Instance.GameplayManager.HouseManager;
                // Entries are restored in saved order. A missing or empty room id restores the
                // piece with no room.
                for (int i = 0, n = _saveModel.SaveModels.size; i < n; i++)
                {
                    var saveModel = _saveModel.SaveModels[i];
                    var placedController = PlaceItem(saveModel.Item);
                    placedController.RestoreFromSaveModel(saveModel, !string.IsNullOrEmpty(saveModel.ParentRoomId) ? houseManager.GetRoom(saveModel.ParentRoomId) : null);
                    AddFurnitureItem(placedController);
                }
            }
        }

        /// <summary>
        /// Adds to the incoming ref values rather than resetting them, so callers must initialise
        /// both. Cost counts every instance. Comfort counts each distinct item once, weighted by
        /// its copy count clamped to 1..10 and mapped to 0..1. For example, 4 copies map to (4 - 1)
        /// / 9 ≈ 0.333, and 12 copies map to 1.
        /// </summary>
        public void GetItemsComfortCoefficientAndTotalCost(ref float comfortCoefficient, ref int totalCost)
        {
            var placedItemsOccurence = new Dictionary<ItemBase, int>();
            foreach (var furnitureItemPlacedController in _placedItems)
            {
                totalCost += furnitureItemPlacedController.MainItem.BaseProperties.ShopPrice.Value;

                var item = furnitureItemPlacedController.MainItem;
                if (placedItemsOccurence.ContainsKey(item))
                {
                    placedItemsOccurence[item] += 1;
                }
                else
                {
                    placedItemsOccurence[item] = 1;
                }
            }

            foreach (var pair in placedItemsOccurence)
            {
                comfortCoefficient += _evaluator.Evaluate((Mathf.Clamp(pair.Value, 1, 10) - 1) / 9f) * pair.Key.BaseProperties.ComfortCoefficient;
            }
        }

        /// <summary>
        /// Pieces with no room are never counted. Matching uses the room's UniqueId and
        /// ItemBase.Equals.
        /// </summary>
        public int GetPlacedItemCountInRoom(ItemBase itemToFind, string roomId)
        {
            var count = 0;
            foreach (var furnitureItemPlacedController in _placedItems)
            {
                if (furnitureItemPlacedController.ParentRoomController != null)
                {
                    if (furnitureItemPlacedController.ParentRoomController.UniqueId == roomId && furnitureItemPlacedController.MainItem.Equals(itemToFind))
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Reuses one model instance, clearing it and refilling it from the live list on every
        /// call.
        /// </summary>
        private FurnitureManagerSaveModel GetSaveModel()
        {
            _saveModel ??= new FurnitureManagerSaveModel();
            _saveModel.SaveModels.Clear();
            for (int i = 0, n = _placedItems.Count; i < n; i++)
            {
                _saveModel.SaveModels.Add(_placedItems[i].GetSaveModel());
            }

            return _saveModel;
        }

        #region ISavingGameLocationComponent

        public string GetGameLocationName()
        {
            return GlobalWorldController.Instance.GetCurrentPlayerLocation().Name;
        }
        public string GetComponentName()
        {
            return "furniture_items_manager";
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

        #region IEventBusController
        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            // Any furniture update message sets dirty, including types other than Placed and
            // Removed.
            if (baseMessage.MessageType == Topic.FurnitureUpdateEvents)
            {
                var mainMessage = (FurnitureUpdateMessage)baseMessage;
                if (mainMessage.UpdateType == FurnitureUpdateType.Placed)
                {
                    AddFurnitureItem(mainMessage.FurnitureController);
                }
                else if (mainMessage.UpdateType == FurnitureUpdateType.Removed)
                {
                    RemoveFurnitureItem(mainMessage.FurnitureController);
                }

                SetDirty(true);
            }
        }
        #endregion

        #region FurnitureRegion

        private void SubscribeToTopics()
        {
            EventBus.Instance.Subscribe(Topic.FurnitureUpdateEvents, this);
        }
        private void UnsubscribeFromTopics()
        {
            EventBus.Instance.Unsubscribe(Topic.FurnitureUpdateEvents, this);
        }

        /// <summary>
        /// Ignores a controller that is already listed, so a repeated Placed message cannot
        /// double-count cost or comfort.
        /// </summary>
        private void AddFurnitureItem(FurnitureItemPlacedController furnitureItem)
        {
            if (!_placedItems.Contains(furnitureItem))
            {
                _placedItems.Add(furnitureItem);
            }
        }

        private void RemoveFurnitureItem(FurnitureItemPlacedController furnitureItem)
        {
            if (_placedItems.Contains(furnitureItem))
            {
                _placedItems.Remove(furnitureItem);
            }
        }

        /// <summary>
        /// Only instantiates the prefab at the root; the caller restores the state and adds it to
        /// the list.
        /// </summary>
        private FurnitureItemPlacedController PlaceItem(ItemBase item)
        {
            var gameObject = AssetResourcesManager.InstantiateFromReferenceScaleSaving(item.PrefabsProperties.Prefab, null);
            return gameObject.GetComponent<FurnitureItemPlacedController>();
        }
        
        #endregion
    }
}
