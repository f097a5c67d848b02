/*
 * Sells shop items for hard currency and delivers them to the player's inbox. TryToBuyItem charges
 * the price first. Only when payment succeeds does it expand the item into what the player
 * receives, add that to the inbox and log a Buy analytics event.
 */
using System.Collections.Generic;
using GameLogicScripts;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.InventoryManagement;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement
{
    public class ItemShopController
    {
        private ShopManager _shopManager;

        public ItemShopController(ShopManager shopManager)
        {
            _shopManager = shopManager;
        }

        /// <summary>
        /// The total price is the unit shop price times the amount; price 50 and amount 3 charge
        /// 150. A negative total is refused before any payment is attempted.
        /// </summary>
        private bool PayPriceForItem(ItemBase item, int itemAmount)
        {
            var priceForBuy = item.BaseProperties.ShopPrice.Value * itemAmount;

            return priceForBuy >= 0 && HardCurrency.Instance.PayPrice(priceForBuy);
        }

        public bool TryToBuyItem(ItemBase itemToBuy, int itemAmount)
        {
            
            if (PayPriceForItem(itemToBuy, itemAmount))
            {
                var itemsDict = GetItemsDict(itemToBuy, itemAmount);

                var inbox = MainGameLogicManager.Instance.GlobalWorldController.EntityManager.PlayerController.InboxController;

                inbox.AddToInventory(itemsDict);

                GameManager.Instance.DataManager.NetworkPart.Analytics.LogEvent("Buy", itemToBuy.Names[0], itemToBuy.Names[0], 1L);

                return true;
            }

            return false;
        }

        /// <summary>
        /// A package item is replaced by its contents, each count multiplied by the bought amount:
        /// a package holding 2 of one item, bought twice, yields 4 of it. A plain item maps to
        /// itself with the bought amount.
        /// </summary>
        private Dictionary<ItemBase, int> GetItemsDict(ItemBase item, int itemAmount)
        {
            var itemsDict = new Dictionary<ItemBase, int>();

            if (item.BaseProperties.ItemsInPackage.Keys.Count > 0)
            {
                foreach (var packageItem in item.BaseProperties.ItemsInPackage)
                {
                    itemsDict[ItemBasePool.Instance.GetItem(packageItem.Key)] = packageItem.Value * itemAmount;
                }
            }
            else
            {
                itemsDict[item] = itemAmount;
            }

            return itemsDict;
        }
    }
}
