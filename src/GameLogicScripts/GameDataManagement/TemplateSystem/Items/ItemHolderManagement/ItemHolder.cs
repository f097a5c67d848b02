using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;

namespace GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement
{
    /// <summary>
    /// An amount of one item, as kept in an inventory slot.
    /// </summary>
    public class ItemHolder
    {
        public ItemBase Item { get; private set; }
        public int Amount { get; private set; }

        public ItemHolder(ItemBase item, int amount)
        {
            Item = item;
            Amount = amount;
        }
    }
}
