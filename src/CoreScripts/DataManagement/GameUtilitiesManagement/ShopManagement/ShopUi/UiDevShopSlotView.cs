/*
 * Shows one item's icon and localized name in a development shop slot, and on each click adds one
 * of that item to the player's inbox. SetItem looks up the inbox, refreshes the view and attaches
 * the click handler.
 */
using System.Collections.Generic;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using GameLogicScripts.GameDataManagement.ModelsData.StaticData;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.InventoryManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement;
using UnityEngine;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement.ShopUi
{
    public class UiDevShopSlotView : MonoBehaviour
    {
        [SerializeField]
        private UISprite _icon;
        
        [SerializeField]
        private UILabel _name;

        private ItemBase _itemBase;

        private PlayerInboxController _inbox;
        
        public void SetItem(ItemBase itemBase)
        {
            _itemBase = itemBase;
            // The inbox is fetched through LevelManager when the item is bound, so a level must be
            // loaded before SetItem runs.
            _inbox = LevelManager.Instance.GameplayManager.Player.GlobalPlayer.InboxController;
            
            RefreshView();

            UIEventListener.Get(this.gameObject).onClick += OnSlotClicked;
        }


        /// <summary>
        /// Each click adds exactly one of the slot's item, with no price check or payment.
        /// </summary>
        private void OnSlotClicked(GameObject go)
        {
            _inbox.AddToInventory(new Dictionary<ItemBase, int>() {{_itemBase, 1}});
        }

        private void RefreshView()
        {
            GameHelper.SetSprite(_icon, _itemBase.BaseProperties.Icon);
            
            _name.text = Localization.Get(_itemBase.BaseProperties.LocalizedName);
        }
    }
}
