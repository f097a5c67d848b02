/*
 * Shows one inventory slot's icon and amount and redraws them on each "OnSlotChange" message from
 * that slot. SetItemHolderSlot moves the view's subscription from the old slot to the new one.
 * Initialize draws the empty state before any slot is set, and OnDestroy drops the subscription.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.ModelViewEvent;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.InventoryManagement;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemsUi
{
    /// <summary>
    /// Shows the icon and amount of one inventory slot and follows its changes.
    /// </summary>
    public class ItemHolderSlotViewController : MonoBehaviour, IModelViewSubscriber
    {
        [SerializeField]
        private UISprite _icon;

        [SerializeField]
        private UILabel _amount;

        private InventorySlot _slot;

        public void Initialize()
        {
            RefreshView();
        }

        public void SetItemHolderSlot(InventorySlot slot)
        {
            // The previous slot is unsubscribed first, so a reused view stops redrawing for a slot
            // it no longer shows.
            _slot?.Unsubscribe(this);
            _slot = slot;
            // The slot must not be null here, or this call throws.
            _slot.Subscribe(this);
            RefreshView();
        }

        public void OnNewMessage(IModelViewEventBroadcaster model, string type, object body = null)
        {
            if (type == "OnSlotChange")
            {
                RefreshView();
            }
        }

        private void RefreshView()
        {
            // A missing slot and an empty slot both blank the icon and the amount, so the item is
            // read only when a slot holds one.
            var empty = _slot == null || _slot.IsEmpty;
            GameHelper.SetSprite(_icon, empty ? string.Empty : _slot.ItemHolder.Item.BaseProperties.Icon);
            _amount.text = empty ? string.Empty : _slot.ItemHolder.Amount.ToString();
        }

        private void OnDestroy()
        {
            _slot?.Unsubscribe(this);
        }
    }
}
