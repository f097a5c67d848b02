using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement.ShopUi;
using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.PlayerPdaUi
{
    /// <summary>
    /// The PDA's screen: its tabs are child objects named "shop", "realty", "work" and
    /// "settings", one shown at a time, the shop first. The shop's pages list its items.
    /// </summary>
    public class UiPlayerPdaPanel : UiBasePanelView
    {
        [SerializeField]
        private List<GameObject> _tabs;

        [SerializeField]
        private GameObject _shopViewsRoot;

        [SerializeField]
        private List<string> _shopItems;

        [SerializeField]
        private UiRealtyView _realtyView;

        [SerializeField]
        private UiWorkLocationsView _workLocationsView;

        protected override void OnInitialize(Dictionary<string, object> showParams)
        {
            var shopList = UiSlideScreenView.Create(_shopViewsRoot);
            shopList.SetAdapter(new ShopSlideScreenAdapter(_shopItems));
            shopList.InitPageSelector();

            _realtyView.Initialize();
            _workLocationsView.Initialize();
            SwitchTab("shop");
        }

        public void SwitchTab(string tabName)
        {
            foreach (var tab in _tabs)
            {
                tab.SetActive(tab.name == tabName);
            }
        }
    }
}
