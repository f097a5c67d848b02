using System.Collections.Generic;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;

namespace GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement
{
    /// <summary>
    /// The item catalogue of the "Items" reference, found by any of an item's names.
    /// </summary>
    public class ItemBasePool
    {
        public static ItemBasePool Instance { get; private set; }

        public List<ItemBase> AllItems { get; private set; }

        private readonly Dictionary<string, ItemBase> _itemsByName = new Dictionary<string, ItemBase>();

        public void Initialize()
        {
            Instance = this;
            AllItems = new List<ItemBase>();
            foreach (var itemJson in new JSONObject(ReferencesManager.Instance.GetReference(ReferencesNames.Items))["items"].list)
            {
                var item = new ItemBase(itemJson);
                AllItems.Add(item);
                foreach (var name in item.Names)
                {
                    _itemsByName[name] = item;
                }
            }
        }

        /// <summary>
        /// An empty or unknown name gives ItemBase.ItemBaseNull, never null.
        /// </summary>
        public ItemBase GetItem(string itemName)
        {
            ItemBase item;
            return itemName != null && _itemsByName.TryGetValue(itemName, out item) ? item : ItemBase.ItemBaseNull;
        }
    }
}
