/*
 * Keeps the item the player holds. A fixed table maps each in-hand or template prefab name to one
 * item controller; all of them are initialized with the same hands, and the selected one is active
 * and updated each frame. Inventory and move events on the bus decide which controller that is.
 * SelectItem is the single path that switches: it cancels any pending move, deactivates the old
 * controller and activates the new one. ManualDestroy unsubscribes, deactivates and destroys every
 * controller.
 */
using System;
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.BackyardItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.CeilingItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.FurnitureItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.SurfacePlacingItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WallFurnitureItems;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents
{
    /// <summary>
    /// The player's hands and what they hold: one item controller per in-hand or template prefab,
    /// the one of the selected item active. InventoryEvents "SelectItem" (an ItemHolder) takes an
    /// item in hand and "SelectEmptyHands" puts it away; the hands start empty. A placed item
    /// picked up to move (CustomItemControllerEvents "Move…") is held by its template until it is
    /// put down; choosing another item first puts it back where it was.
    /// </summary>
    public class PlayerEquipmentViewController : MonoBehaviour, ISubscriber
    {
        /// <summary>
        /// Keys are prefab names taken from the item's PrefabsProperties. The controllers are
        /// created once with this component and reused every time that prefab is selected.
        /// </summary>
        private readonly Dictionary<string, BaseItemController> _itemControllers = new Dictionary<string, BaseItemController>
        {
            { "EmptyHandsTool", new EmptyHandsItemController() },
            { "MopTool", new MopItemController() },
            { "PaintRollerTool", new PaintRollerItemController() },
            { "PuttyKnifeTool", new PuttyKnifeItemController() },
            { "WallpaperTool", new WallpaperItemController() },
            { "TileTool", new TileItemController() },
            { "VacuumCleanerTool", new VacuumCleanerItemController() },
            { "SaleTerminalTool", new SaleTerminalItemController() },
            { "RakeTool", new RakeItemController() },
            { "GrassTrimmerTool", new GrassTrimmerItemController() },
            { "PlayerPdaTool", new PlayerPdaItemController() },
            { "SurfacePlacingItemTemplate", new SurfacePlacingItemController() },
            { "FurnitureItemTemplate", new FurnitureItemController() },
            { "WallFurnitureItemTemplate", new WallFurnitureItemController() },
            { "CeilingItemTemplate", new CeilingItemController() },
            { "InteriorPlacerItemTemplate", new InteriorPlacerItemController() },
            { "BackyardItemTemplate", new BackyardItemController() }
        };

        private BaseItemController _activeItemController;

        /// <summary>
        /// The put-back action of an item picked up to move. Only StartMove sets it, and the next
        /// SelectItem that finds a controller runs it and clears it.
        /// </summary>
        private Action _cancelMove;

        public void Initialize()
        {
            var handsController = GetComponent<HandsController>();
            // Every controller receives the same HandsController before any of them is activated.
            foreach (var itemController in _itemControllers.Values)
            {
                itemController.Initialize(handsController);
            }

            EventBus.Instance.Subscribe(Topic.InventoryEvents, this);
            EventBus.Instance.Subscribe(Topic.CustomItemControllerEvents, this);
            // Selected after subscribing, so the hands start empty; if the empty hands item's
            // prefab were missing from the table, no controller would be active.
            SelectEmptyHands();
        }

        public void ManualUpdate(float deltaTime)
        {
            // Null-conditional because no controller is active until a selection finds its prefab
            // in the table.
            _activeItemController?.ManualUpdate(deltaTime);
        }

        public void ManualDestroy()
        {
            EventBus.Instance.Unsubscribe(Topic.InventoryEvents, this);
            EventBus.Instance.Unsubscribe(Topic.CustomItemControllerEvents, this);
            // Deactivated first; then every controller in the table is destroyed, inactive ones
            // included.
            _activeItemController?.Deactivate();
            _activeItemController = null;
            foreach (var itemController in _itemControllers.Values)
            {
                itemController.ManualDestroy();
            }
        }

        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            switch (baseMessage.MessageName)
            {
                case "SelectEmptyHands":
                    SelectEmptyHands();
                    break;
                case "SelectItem":
                    // The cast throws InvalidCastException if the data is not an ItemHolder.
                    SelectItem((ItemHolder) baseMessage.CustomData);
                    break;
                case "MoveFurniture":
                    var furniture = (FurnitureItemPlacedController) baseMessage.CustomData;
                    // StartMove switches the hands to the furniture template, and the furniture's
                    // data is then handed to that template; each moved kind below follows the same
                    // pattern.
                    StartMove<FurnitureItemController>(furniture.MainItem, furniture.CancelMove).Template.SetMoveFurnitureData(furniture);
                    break;
                case "MoveCeilingItem":
                    var ceilingItem = (CeilingItemPlacedController) baseMessage.CustomData;
                    StartMove<CeilingItemController>(ceilingItem.MainItem, ceilingItem.CancelMove).Template.SetMoveCeilingItemData(ceilingItem);
                    break;
                case "MoveBackyardItem":
                    var backyardItem = (BackyardItemPlacedController) baseMessage.CustomData;
                    StartMove<BackyardItemController>(backyardItem.MainItem, backyardItem.CancelMove).Template.SetMoveBackyardItemData(backyardItem);
                    break;
                case "MoveWallFurniture":
                    var wallFurniture = (WallFurnitureItemPlacedController) baseMessage.CustomData;
                    StartMove<WallFurnitureItemController>(wallFurniture.MainItem, wallFurniture.CancelMove).WallFurnitureItemTemplateController.SetMoveFurnitureData(wallFurniture);
                    break;
                case "MoveSurfacePlacingItem":
                    var surfaceItem = (SurfacePlacingItemPlacedController) baseMessage.CustomData;
                    StartMove<SurfacePlacingItemController>(surfaceItem.MainItem, surfaceItem.CancelMove).SurfacePlacingItemTemplateController.SetMoveSurfacePlacingData(surfaceItem);
                    break;
            }
        }

        /// <summary>
        /// Takes the moved item's template in hand; cancelMove puts the item back if another item
        /// is chosen before it is put down.
        /// </summary>
        private TItemController StartMove<TItemController>(ItemBase item, Action cancelMove) where TItemController : BaseItemController
        {
            // Selecting first runs and clears any older put-back action; this move's own action is
            // stored only afterwards, so the switch does not put the moved item back.
            SelectItem(ItemHolderFactory.Instance.GetItem(item.Names[0], 1));
            _cancelMove = cancelMove;
            // The item's prefab must map to a TItemController in the table, or this cast throws
            // InvalidCastException.
            return (TItemController) _activeItemController;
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
            // Falls back to TemplatePrefab when InHandPrefab is empty; for example, a tool whose
            // InHandPrefab is MopTool picks the MopItemController.
            string prefabName = string.IsNullOrEmpty(prefabs.InHandPrefab) ? prefabs.TemplatePrefab : prefabs.InHandPrefab;
            if (!_itemControllers.TryGetValue(prefabName, out var itemController))
            {
                return;
            }

            // The old move is cancelled before the old controller is deactivated, so the moved
            // item is back in place when its template leaves the hands.
            _cancelMove?.Invoke();
            _cancelMove = null;
            _activeItemController?.Deactivate();
            _activeItemController = itemController;
            // Reselecting the controller that is already active still deactivates it and then
            // reactivates it with the new holder.
            _activeItemController.Activate(itemHolder);
        }
    }
}
