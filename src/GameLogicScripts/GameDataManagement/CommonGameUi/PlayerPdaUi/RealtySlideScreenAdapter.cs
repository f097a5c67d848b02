/*
 * Feeds the player's realty houses into a paged slide view, four per screen, reusing the
 * ItemsShopViewScreen prefab. The view asks for the screen count and builds each screen with four
 * RealtyItemView children, initializing them. On paging it fills positions from the house list and
 * hides positions past its end. The list passed in is kept by reference, so changes to it show up
 * in later screen updates.
 */
using System.Collections.Generic;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.RealtyManagement;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.PlayerPdaUi
{
    public class RealtySlideScreenAdapter : SlideScreenAdapter
    {
        private readonly List<RealtyHouseController> _items;


        public RealtySlideScreenAdapter(List<RealtyHouseController> items)
        {
            _items = items;
        }
        
        public override string GetScreenPrefabName()
        {
            return "ItemsShopViewScreen";
        }

        public override int GetScreensCount()
        {
            // Four per screen, rounded up: 5 houses give 2 screens.
            return Mathf.CeilToInt(_items.Count / 4f);
        }

        public override void InitializeScreenItem(GameObject screen)
        {
            var screenView = screen.GetComponent<UiListItemScreenView>();
            
            screenView.Initialize("RealtyItemView", 4);

            var itemViews = screenView.GetAllItems();

            for (var i = 0; i < 4; i++)
            {
                var realtyItemView = itemViews[i].GetComponent<UiRealtyItemView>();
                
                realtyItemView.Initialize();
            }
        }

        public override void UpdateScreenItem(GameObject screen, int dataindex)
        {
            var screenView = screen.GetComponent<UiListItemScreenView>();

            // Screen 1 starts at house 4; with 5 houses, positions 1 to 3 on it are hidden.
            var itemIndex = dataindex * 4;
            
            for (var i = 0; i < 4; i++)
            {
                
                if (_items.Count <= itemIndex + i)
                {
                    screenView.GetGameObjectAtPosition(i).SetActive(false);

                    continue;
                }

                var house = screenView.GetItemAtPosition<UiRealtyItemView>(i);

                house.gameObject.SetActive(true);
                house.SetHouseModel(_items[itemIndex + i]);
            }
        }
    }
}
