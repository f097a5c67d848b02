using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents
{
    /// <summary>
    /// The player's hands and what they hold: one item controller per in-hand prefab, the one of
    /// the selected item active. InventoryEvents "SelectItem" (an ItemHolder) takes an item in
    /// hand and "SelectEmptyHands" puts it away; the hands start empty.
    /// </summary>
    public class PlayerEquipmentViewController : MonoBehaviour, ISubscriber
    {
        private readonly Dictionary<string, BaseItemController> _itemControllers = new Dictionary<string, BaseItemController>
        {
            { "EmptyHandsTool", new EmptyHandsItemController() },
            { "MopTool", new MopItemController() },
            { "PaintRollerTool", new PaintRollerItemController() },
            { "PuttyKnifeTool", new PuttyKnifeItemController() },
            { "WallpaperTool", new WallpaperItemController() },
            { "TileTool", new TileItemController() },
            { "VacuumCleanerTool", new VacuumCleanerItemController() }
        };

        private BaseItemController _activeItemController;

        public void Initialize()
        {
            var handsController = GetComponent<HandsController>();
            foreach (var itemController in _itemControllers.Values)
            {
                itemController.Initialize(handsController);
            }

            EventBus.Instance.Subscribe(Topic.InventoryEvents, this);
            SelectEmptyHands();
        }

        public void ManualUpdate(float deltaTime)
        {
            _activeItemController?.ManualUpdate(deltaTime);
        }

        public void ManualDestroy()
        {
            EventBus.Instance.Unsubscribe(Topic.InventoryEvents, this);
            _activeItemController?.Deactivate();
            _activeItemController = null;
            foreach (var itemController in _itemControllers.Values)
            {
                itemController.ManualDestroy();
            }
        }

        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            if (baseMessage.MessageName == "SelectEmptyHands")
            {
                SelectEmptyHands();
            }
            else if (baseMessage.MessageName == "SelectItem")
            {
                SelectItem((ItemHolder) baseMessage.CustomData);
            }
        }

        private void SelectEmptyHands()
        {
            SelectItem(ItemHolderFactory.Instance.GetItem("empty_hands", 1));
        }

        /// <summary>
        /// An item with no controller for its prefab leaves the hands as they are.
        /// </summary>
        private void SelectItem(ItemHolder itemHolder)
        {
            var prefabs = itemHolder.Item.PrefabsProperties;
            string prefabName = string.IsNullOrEmpty(prefabs.InHandPrefab) ? prefabs.TemplatePrefab : prefabs.InHandPrefab;
            if (!_itemControllers.TryGetValue(prefabName, out var itemController))
            {
                return;
            }

            _activeItemController?.Deactivate();
            _activeItemController = itemController;
            _activeItemController.Activate(itemHolder);
        }
    }
}
