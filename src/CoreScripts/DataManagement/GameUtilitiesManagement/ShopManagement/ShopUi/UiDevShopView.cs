/*
 * Development dialog that lists every item in ModelsData.AllItemsList as a slot in a scrolling
 * grid. On initialization it wires the close button and creates one DevShopSlotItem child per
 * item. Each child is bound to its item and to the dialog's scroll view, and then the grid is
 * asked to lay the children out.
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using GameLogicScripts.GameDataManagement.ModelsData;
using GameLogicScripts.GameDataManagement.ModelsData.StaticData;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.InventoryManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement;
using UnityEngine;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement.ShopUi
{
    public class UiDevShopView : UiBaseDialogView
    {
        [SerializeField]
        private GameObject _closeWindowButton;
        
        [SerializeField]
        private UIGrid _rootGrid;
        
        [SerializeField]
        private UIScrollView _dragScrollView;
        
        protected override void OnInitialize(Dictionary<string, object> showParams)
        {
            UIEventListener.Get(_closeWindowButton).onClick += CloseWindow;
            
            CreateSlots();
        }

        private void CreateSlots()
        {
            foreach (var itemBase in ModelsData.AllItemsList)
            {
                CreateShopItemSlot(itemBase);
            }

            // Setting repositionNow defers layout to the grid's next update, so it happens once,
            // after all slots exist.
            _rootGrid.repositionNow = true;
        }


        private void CreateShopItemSlot(ItemBase itemBase)
        {
            var devSlotSlotObject = AssetResourcesManager.AddChildFromReference(_rootGrid.gameObject, "DevShopSlotItem");

            var devShopSlotView = devSlotSlotObject.GetComponent<UiDevShopSlotView>();

            devShopSlotView.SetItem(itemBase);
            
            // Pointing each slot's drag handler at the dialog's scroll view lets a drag that
            // starts on a slot scroll the list.
            devSlotSlotObject.GetComponent<UIDragScrollView>().scrollView = _dragScrollView;
        }
        
        private void CloseWindow(GameObject go)
        {
            Close();
        }
    }
}
