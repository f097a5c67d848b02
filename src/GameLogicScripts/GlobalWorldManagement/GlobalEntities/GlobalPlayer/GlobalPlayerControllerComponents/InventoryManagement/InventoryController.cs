using GameLogicScripts.GameDataManagement.TemplateSystem.Items.InventoryManagement;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.InventoryManagement
{
    /// <summary>
    /// The player's own inventory, and the second inventory opened beside it (null when none).
    /// </summary>
    public class InventoryController
    {
        private const int PlayerInventorySlotsAmount = 8;

        public Inventory PlayerInventory { get; private set; }
        public Inventory SlaveInventory { get; private set; }

        public InventoryController()
        {
            PlayerInventory = new Inventory(PlayerInventorySlotsAmount);
        }

        public void SetSlaveInventory(Inventory inventory)
        {
            SlaveInventory = inventory;
        }
    }
}
