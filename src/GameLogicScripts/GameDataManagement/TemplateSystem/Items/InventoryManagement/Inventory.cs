using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.ModelViewEvent;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement;

namespace GameLogicScripts.GameDataManagement.TemplateSystem.Items.InventoryManagement
{
    /// <summary>
    /// A fixed number of slots holding items; tells its views "OnInventoryChange" after each
    /// change.
    /// </summary>
    public class Inventory : ModelViewEventBroadcaster
    {
        private readonly List<InventorySlot> _slots = new List<InventorySlot>();

        public int MaxSlotsAmount
        {
            get { return _slots.Count; }
        }

        public Inventory(int maxSlotsAmount)
        {
            for (var i = 0; i < maxSlotsAmount; i++)
            {
                _slots.Add(new InventorySlot());
            }
        }

        public InventorySlot GetInventorySlotAtIndex(int index)
        {
            return _slots[index];
        }

        /// <summary>
        /// Stacks onto the slot that holds the same item, else takes the first empty slot. A full
        /// inventory or the null item is refused.
        /// </summary>
        public bool AddItem(ItemHolder itemHolder)
        {
            if (itemHolder.Item == ItemBase.ItemBaseNull)
            {
                return false;
            }

            var slot = _slots.Find(s => !s.IsEmpty && s.ItemHolder.Item == itemHolder.Item) ?? _slots.Find(s => s.IsEmpty);
            if (slot == null)
            {
                return false;
            }

            slot.SetItemHolder(slot.IsEmpty
                ? itemHolder
                : ItemHolderFactory.Instance.CreateItemHolder(itemHolder.Item, slot.ItemHolder.Amount + itemHolder.Amount));
            Broadcast("OnInventoryChange", slot);
            return true;
        }
    }
}
