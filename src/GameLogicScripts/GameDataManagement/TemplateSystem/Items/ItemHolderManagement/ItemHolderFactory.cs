using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;

namespace GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement
{
    public class ItemHolderFactory
    {
        public static ItemHolderFactory Instance { get; } = new ItemHolderFactory();

        public ItemHolder CreateItemHolder(ItemBase item, int amount)
        {
            return new ItemHolder(item, amount);
        }

        /// <summary>
        /// The holder of the catalogue item with that id; an unknown id gives ItemBaseNull.
        /// </summary>
        public ItemHolder GetItem(string itemId, int amount)
        {
            return CreateItemHolder(ItemBasePool.Instance.GetItem(itemId), amount);
        }
    }
}
