/*
 * Feeds work locations into a paged slide view, four per screen, reusing the ItemsShopViewScreen
 * prefab with WorkQuestItemView children. Each screen's four cards are initialized once, when the
 * screen is built. On paging, each visible position gets its location through SetLocationModel,
 * and positions past the end of the list are hidden.
 */
using System.Collections.Generic;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.RealtyManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.PlayerPdaUi
{
    public class WorkLocationsSlideScreenAdapter : SlideScreenAdapter
    {
        private readonly List<WorkLocationController> _items;


        public WorkLocationsSlideScreenAdapter(List<WorkLocationController> items)
        {
            _items = items;
        }
        
        public override string GetScreenPrefabName()
        {
            return "ItemsShopViewScreen";
        }

        public override int GetScreensCount()
        {
            // Rounds up: 8 locations give exactly 2 screens, and 9 give 3.
            return Mathf.CeilToInt(_items.Count / 4f);
        }

        public override void InitializeScreenItem(GameObject screen)
        {
            var screenView = screen.GetComponent<UiListItemScreenView>();
            
            // The four children created here match the fixed four-step loops below and in
            // UpdateScreenItem; changing the count here alone would leave them out of step.
            screenView.Initialize("WorkQuestItemView", 4);

            var itemViews = screenView.GetAllItems();

            for (var i = 0; i < 4; i++)
            {
                var realtyItemView = itemViews[i].GetComponent<UiWorkLocationItemView>();
                
                realtyItemView.Initialize();
            }
        }

        public override void UpdateScreenItem(GameObject screen, int dataindex)
        {
            var screenView = screen.GetComponent<UiListItemScreenView>();

            // Page 2 starts at location 8; with 9 locations only its first card is shown.
            var itemIndex = dataindex * 4;
            
            for (var i = 0; i < 4; i++)
            {
                
                if (_items.Count <= itemIndex + i)
                {
                    screenView.GetGameObjectAtPosition(i).SetActive(false);

                    continue;
                }

                var quest = screenView.GetItemAtPosition<UiWorkLocationItemView>(i);

                quest.gameObject.SetActive(true);
                quest.SetLocationModel(_items[itemIndex + i]);
            }
        }
    }
}
