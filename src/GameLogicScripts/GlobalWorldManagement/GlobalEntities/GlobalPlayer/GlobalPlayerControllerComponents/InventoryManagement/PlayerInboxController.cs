/*
 * Turns a map of items to amounts into item holders and adds each one to the player inventory of
 * the controller it was given.
 */
using System.Collections.Generic;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.InventoryManagement
{
    /// <summary>
    /// Delivers items given to the player into its inventory.
    /// </summary>
    public class PlayerInboxController
    {
        private readonly InventoryController _inventoryController;

        public PlayerInboxController(InventoryController inventoryController)
        {
            _inventoryController = inventoryController;
        }

        public void AddToInventory(Dictionary<ItemBase, int> items)
        {
            foreach (var item in items)
            {
                // Each dictionary entry becomes one holder, so an item is added once per call. How
                // it combines with existing slots depends on AddItem.
                _inventoryController.PlayerInventory.AddItem(ItemHolderFactory.Instance.CreateItemHolder(item.Key, item.Value));
            }
        }
    }
}
