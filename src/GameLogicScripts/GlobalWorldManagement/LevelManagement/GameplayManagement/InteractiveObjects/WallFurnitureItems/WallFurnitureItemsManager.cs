/*
 * Keeps the list of wall furniture placed in the current location and persists it through the
 * scene component saver. Initialize must run first: it creates the evaluator, subscribes to
 * furniture update events and registers with the saver. Placed and Removed messages add or remove
 * controllers and mark the manager dirty. GetSaveData serialises the live list.
 * RestoreFromSaveData rebuilds items from saved JSON and adds them directly, without events.
 * ManualDestroy undoes the subscription and registration and destroys this object.
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.SaveLoadManagement;
using CoreScripts.DataManagement.SaveLoadManagement.SaveSystem;
using CoreScripts.DataManagement.GameUtilitiesManagement.Evaluators;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using UnityEngine;
using GameLogicScripts.GameDataManagement.EventBusMessages;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WallFurnitureItems
{
    public class WallFurnitureItemsManager : MonoBehaviour, ISavingGameLocationComponent,
        ISubscriber
    {
        /// <summary>
        /// Holds each controller at most once, because AddWallFurnitureItem checks Contains first.
        /// </summary>
        private readonly List<WallFurnitureItemPlacedController> _placedItems =
            new List<WallFurnitureItemPlacedController>();

        /// <summary>
        /// Set true by every furniture update message; only an outside SetDirty(false) clears it.
        /// </summary>
        private bool _isDirty;
        private WallFurnitureManagerSaveModel _saveModel;
        private IEvaluator _evaluator;

        public void Initialize()
        {
            // Created here, so the comfort calculation depends on Initialize having run.
            _evaluator = new SigmoidEvaluator(new Vector2(0, 1), new Vector2(1, 0.5f), -0.539f);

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
            string saveData = SaveLoadManager.Instance.SceneComponentSaver.GetGameLocationComponent(this);
            // Missing or empty data restores nothing.
            if (!string.IsNullOrEmpty(saveData))
            {
                _saveModel = new WallFurnitureManagerSaveModel(new JSONObject(saveData));
                HouseManager houseManager = LevelManager.Instance.GameplayManager.HouseManager;
                for (int i = 0, count = _saveModel.SaveModels.size; i < count; i++)
                {
                    WallFurniturePlacedSaveModel furnitureItemSaveModel = _saveModel.SaveModels[i];
                    // PlaceItem only instantiates and publishes no Placed event, so the item is
                    // added to the list directly and restoring does not mark the manager dirty.
                    WallFurnitureItemPlacedController furnitureItemController = PlaceItem(furnitureItemSaveModel.Item);

                    // An empty saved room id restores the item with no parent room.
                    furnitureItemController.RestoreFromSaveModel(furnitureItemSaveModel,
                        !string.IsNullOrEmpty(furnitureItemSaveModel.ParentRoomId)
                            ? houseManager.GetRoom(furnitureItemSaveModel.ParentRoomId)
                            : null);

                    AddWallFurnitureItem(furnitureItemController);
                }
            }
        }

        /// <summary>
        /// Adds to both ref values rather than resetting them, so callers pass their running
        /// totals. Cost adds every instance's price. Comfort is computed once per distinct item:
        /// the count is clamped to 1–10 and mapped to 0–1 as (n - 1) / 9. Seven chairs give 6/9 ≈
        /// 0.667, which is evaluated and multiplied by the item's coefficient. Any count above 10
        /// contributes the same as 10.
        /// </summary>
        public void GetItemsComfortCoefficientAndTotalCost(ref float comfortCoefficient, ref int totalCost)
        {
            // Counts the number of suits of each type. For each suit, comfort is calculated
            // for all cases, and then multiplied by the number of suits. I.e., if there are
            // 7 chairs in the house, the total comfort from chairs = f (7) * k,
            // where k - the comfort coefficient of the chair.

            Dictionary<ItemBase, int> countTable = new Dictionary<ItemBase, int>();
            foreach (WallFurnitureItemPlacedController item in _placedItems)
            {
                totalCost += item.MainItem.BaseProperties.ShopPrice.Value;
                // Grouping relies on ItemBase equality as the dictionary key.
                if (countTable.ContainsKey(item.MainItem)) 
                    countTable[item.MainItem]++;
                else
                    countTable[item.MainItem] = 1;
            }

            foreach (KeyValuePair<ItemBase, int> itemCountPair in countTable)
            {
                comfortCoefficient += _evaluator.Evaluate((Mathf.Clamp(itemCountPair.Value, 1, 10) - 1) / 9f) *
                                      itemCountPair.Key.BaseProperties.ComfortCoefficient;
            }
        }

        public int GetPlacedItemCountInRoom(ItemBase itemToFind, string roomId)
        {
            int result = 0;
            foreach (WallFurnitureItemPlacedController item in _placedItems)
            {
                // Items with no parent room are never counted, even when roomId is null.
                if (item.ParentRoomController != null && item.ParentRoomController.UniqueId == roomId &&
                    item.MainItem.Equals(itemToFind))
                {
                    result++;
                }
            }

            return result;
        }

        /// <summary>
        /// Reuses one model instance but refills it from the live list on every call, so a model
        /// loaded from save is overwritten here.
        /// </summary>
        private WallFurnitureManagerSaveModel GetSaveModel()
        {
            if (_saveModel == null)
            {
                _saveModel = new WallFurnitureManagerSaveModel();
            }

            _saveModel.SaveModels.Clear();
            for (int i = 0, count = _placedItems.Count; i < count; i++)
            {
                _saveModel.SaveModels.Add(_placedItems[i].GetSaveModel());
            }

            return _saveModel;
        }

        #region ISavingGameLocationComponent Implementation

        public string GetComponentName()
        {
            // Identifier the scene saver uses for this component's data.
            return "wall_furniture_items_manager";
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

        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            switch (baseMessage.MessageType)
            {
                case Topic.WallFurnitureUpdateEvents:
                    // The cast relies on every message with this type being a
                    // WallFurnitureUpdateMessage.
                    WallFurnitureUpdateMessage message = (WallFurnitureUpdateMessage)baseMessage;
                    if (message.UpdateType == WallFurnitureUpdateType.Placed)
                    {
                        AddWallFurnitureItem(message.WallFurnitureController);
                    }
                    else if (message.UpdateType == WallFurnitureUpdateType.Removed)
                    {
                        RemoveWallFurnitureItem(message.WallFurnitureController);
                    }

                    // Marks dirty for any update type, including types other than Placed and
                    // Removed.
                    SetDirty(true);
                    break;
            }
        }

        private void SubscribeToTopics()
        {
            EventBus.Instance
                .Subscribe(Topic.WallFurnitureUpdateEvents, this);
        }

        private void UnsubscribeFromTopics()
        {
            EventBus.Instance
                .Unsubscribe(Topic.WallFurnitureUpdateEvents, this);
        }

        private void AddWallFurnitureItem(WallFurnitureItemPlacedController furnitureItem)
        {
            if (!_placedItems.Contains(furnitureItem))
                _placedItems.Add(furnitureItem);
        }

        private void RemoveWallFurnitureItem(WallFurnitureItemPlacedController furnitureItem)
        {
            if (_placedItems.Contains(furnitureItem))
                _placedItems.Remove(furnitureItem);
        }

        /// <summary>
        /// Returns the bare instance; pose, room and item data are applied afterwards by
        /// RestoreFromSaveModel.
        /// </summary>
        private WallFurnitureItemPlacedController PlaceItem(ItemBase item)
        {
            GameObject furnitureObject =
                AssetResourcesManager.InstantiateFromReferenceScaleSaving(item.PrefabsProperties.Prefab);
            return furnitureObject.GetComponent<WallFurnitureItemPlacedController>();
        }
    }
}
