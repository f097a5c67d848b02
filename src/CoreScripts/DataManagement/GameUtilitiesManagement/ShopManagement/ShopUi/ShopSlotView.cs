/*
 * A shop slot that shows one item and reports buy clicks. SetItem fills the widgets and remembers
 * the item, and a click passes the slot itself so the listener can read SlotItem.
 */
using System;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using UnityEngine;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement.ShopUi
{
    /// <summary>
    /// One item of the shop's pages: its icon, name and price, and the button that buys it.
    /// </summary>
    public class ShopSlotView : MonoBehaviour
    {
        [SerializeField]
        private UISprite _icon;

        [SerializeField]
        private UILabel _name;

        [SerializeField]
        private UILabel _price;

        [SerializeField]
        private GameObject _buyButton;

        public event Action<ShopSlotView> OnSlotBuyClicked;

        public ItemBase SlotItem { get; private set; }

        /// <summary>
        /// Call this once per slot: each call adds another click handler, so a single click would
        /// raise the event once per call.
        /// </summary>
        public void Init()
        {
            UIEventListener.Get(_buyButton).onClick += OnBuyClicked;
        }

        public void SetItem(ItemBase item)
        {
            SlotItem = item;
            GameHelper.SetSprite(_icon, item.BaseProperties.Icon);
            _name.text = Localization.Get(item.BaseProperties.LocalizedName);
            // The price is the number followed by a dollar sign; for example, 250 gives "250$".
            _price.text = item.BaseProperties.ShopPrice.Value + "$";
        }

        private void OnBuyClicked(GameObject go)
        {
            OnSlotBuyClicked?.Invoke(this);
        }
    }
}
