using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.ModelViewEvent;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement;

namespace GameLogicScripts.GameDataManagement.TemplateSystem.Items.InventoryManagement
{
    /// <summary>
    /// One place of an inventory; tells its views "OnSlotChange" when its holder changes.
    /// </summary>
    public class InventorySlot : ModelViewEventBroadcaster
    {
        public ItemHolder ItemHolder { get; private set; }

        public bool IsEmpty
        {
            get { return ItemHolder == null; }
        }

        public void SetItemHolder(ItemHolder itemHolder)
        {
            ItemHolder = itemHolder;
            Broadcast("OnSlotChange", itemHolder);
        }
    }
}
