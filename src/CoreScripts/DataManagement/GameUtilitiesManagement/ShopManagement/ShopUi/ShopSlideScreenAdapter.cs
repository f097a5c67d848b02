/*
 * Feeds shop items into a paged slide view, four slots per screen. Item ids are resolved to
 * ItemBase objects once, in the constructor. The view asks for the screen count, builds each
 * screen with four ShopSlot children wired to OnSlotClicked, and fills a screen for a given page
 * index. A slot click publishes a PlayerEvents message carrying a one-unit item holder for the
 * chosen item.
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement;
using UnityEngine;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement.ShopUi
{
    public class ShopSlideScreenAdapter : SlideScreenAdapter
    {
        private readonly List<ItemBase> _items;

        public ShopSlideScreenAdapter(List<string> itemsList)
        {
            _items = new List<ItemBase>(itemsList.Count);

            foreach (var item in itemsList)
            {
                _items.Add(ItemBasePool.Instance.GetItem(item));
            }
        }


        public override string GetScreenPrefabName()
        {
            return "ItemsShopViewScreen";
        }

        /// <summary>
        /// Four items per screen, rounded up: 9 items need 3 screens, and 0 items need 0.
        /// </summary>
        public override int GetScreensCount()
        {
            return Mathf.CeilToInt(_items.Count / 4f);
        }

        public override void InitializeScreenItem(GameObject screen)
        {
            var screenView = screen.GetComponent<UiListItemScreenView>();
            
            screenView.Initialize("ShopSlot", 4);

            var itemViews = screenView.GetAllItems();

            // Click handlers are attached once per screen here, so refilling a screen with other
            // items only changes what SetItem shows.
            for (var i = 0; i < 4; i++)
            {
                var shopSlotView = itemViews[i].GetComponent<ShopSlotView>();
                
                shopSlotView.Init();
                shopSlotView.OnSlotBuyClicked += OnSlotClicked;
            }
        }

        public override void UpdateScreenItem(GameObject screen, int dataindex)
        {
            var screenView = screen.GetComponent<UiListItemScreenView>();

            // Page n covers items 4n to 4n+3. On page 2 of 9 items, only position 0 holds an item
            // (item 8), and positions 1 to 3 are hidden.
            var itemIndex = dataindex * 4;
            
            for (var i = 0; i < 4; i++)
            {
                
                if (_items.Count <= itemIndex + i)
                {
                    screenView.GetGameObjectAtPosition(i).SetActive(false);

                    continue;
                }

                var shopSlotView = screenView.GetItemAtPosition<ShopSlotView>(i);

                shopSlotView.gameObject.SetActive(true);
                shopSlotView.SetItem(_items[itemIndex + i]);
            }
        }

        private void OnSlotClicked(ShopSlotView slot)
        {
            EventBus.Instance.Publish(Topic.PlayerEvents,
                new BaseEventBusMessage(Topic.PlayerEvents, "LeavePad",
                    new KeyValuePair<string, ItemHolder>("SelectShopItem",
                        ItemHolderFactory.Instance.CreateItemHolder(slot.SlotItem, 1))));
        }
        
        
    }
}
