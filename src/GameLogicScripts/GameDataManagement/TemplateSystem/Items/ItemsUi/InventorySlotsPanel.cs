/*
 * Panel that shows an inventory as a grid of slot views. SetInventory is called from OnInitialize
 * with the inventory show parameter, or called directly. It stores the inventory, rebuilds one
 * InventorySlot child per slot, subscribes the panel to the inventory's messages and registers the
 * inventory as the player's slave inventory. Hiding the panel clears that registration, and
 * destroying it unsubscribes, but only if an inventory was ever set.
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.ModelViewEvent;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.InventoryManagement;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemsUi
{
    public class InventorySlotsPanel : UiBasePanelView, IModelViewSubscriber
    {
        public List<ItemHolderSlotViewController> InventorySlotViewControllers;
        public UIGrid SlotsGrid; 

        protected Inventory _inventory;

        public int SlotsCount { get; protected set; }
        
        protected bool _invSet = false;

        protected override void OnInitialize(Dictionary<string, object> showParams)
        {
            // With null show parameters no inventory is set and no slots are built; a non-null
            // dictionary must contain the inventory key.
            if (showParams != null)
            {
                SetInventory(showParams["inventory"] as Inventory);
            } 
        }

        public void SetInventory(Inventory inventory)
        {
            _inventory = inventory;
            // The slot count comes from the inventory's maximum, so empty slots get views too; a
            // maximum of 12 yields Slot_0 to Slot_11.
            SlotsCount = _inventory.MaxSlotsAmount;
            InitSlots();
            _inventory.Subscribe(this);
            // The flag is set after subscribing so that OnDestroy unsubscribes only from an
            // inventory this panel actually subscribed to.
            _invSet = true;

            MainGameLogicManager.Instance.GlobalWorldController.EntityManager.PlayerController.InventoryController.SetSlaveInventory(_inventory);
        }

        public void OnNewMessage(IModelViewEventBroadcaster model, string type, object body = null)
        {
            if (type == "OnInventoryChange")
            {
                
            }
        }

        protected void InitSlots()
        {
            // Clearing first destroys the views from any earlier SetInventory, so a second call
            // replaces the grid rather than adding to it; on first use it creates the list.
            ClearSlots();
            
            for (var i = 0; i < SlotsCount; i++)
            {
                var slotObject = AssetResourcesManager.AddChildFromReference(SlotsGrid.gameObject, "InventorySlot");
                slotObject.name = "Slot_" + i;
                var viewController = slotObject.GetComponent<ItemHolderSlotViewController>();
                InventorySlotViewControllers.Add(viewController);
                viewController.Initialize();
                viewController.SetItemHolderSlot(_inventory.GetInventorySlotAtIndex(i));
            }
            
            SlotsGrid.Reposition();
        }

        private void ClearSlots()
        {
            if (InventorySlotViewControllers != null)
            {
                foreach (var slotViewController in InventorySlotViewControllers)
                {
                    Destroy(slotViewController.gameObject);
                }
                
                InventorySlotViewControllers.Clear();
            }
            else
            {
                InventorySlotViewControllers = new List<ItemHolderSlotViewController>();
            }
        }


        protected override void OnHide()
        {
            MainGameLogicManager.Instance.GlobalWorldController.EntityManager.PlayerController.InventoryController.SetSlaveInventory(null);

        }

        private void OnDestroy()
        {
            if (_invSet)
            {
                _inventory.Unsubscribe(this);
            }
        }
    }
}
