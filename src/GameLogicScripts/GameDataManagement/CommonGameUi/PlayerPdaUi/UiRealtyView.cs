/*
 * Realty page widget. On initialization it takes the player's realty controller from the global
 * world and builds a paged slide list of all its houses under _viewsRoot. It sets the adapter
 * first and then initializes the page selector.
 */
using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers.WidgetsUi;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.RealtyManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement;
using GameLogicScripts.GlobalWorldManagement;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.PlayerPdaUi
{
    public class UiRealtyView : UiBaseWidgetView
    {
        [SerializeField]
        private GameObject _viewsRoot;
        
        private PlayerRealtyController _realtyController;
        
        
        protected override void OnInitialize()
        {
            // The controller is read through GlobalWorldController.Instance, so the world must
            // exist before this widget initializes.
            _realtyController = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerRealtyController;

            CreateHousesViews();
        }


        private void CreateHousesViews()
        {
            var itemsList = UiSlideScreenView.Create(_viewsRoot);

            itemsList.SetAdapter(new RealtySlideScreenAdapter(_realtyController.GetAllHouses()));
            
            itemsList.InitPageSelector();
        }
    }
}
