/*
 * Work page widget that shows either the available work locations or the current job, depending on
 * whether the player is at work when it initializes. When the player is not at work, it builds a
 * paged list of all work locations and disables the current-work view. Otherwise it hides the list
 * root and shows the current location. Later enables and refreshes update only the current-work
 * view, and only while that view is enabled.
 */
using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers.WidgetsUi;
using GameLogicScripts.GameDataManagement.CommonGameUi.PlayerPdaUi.CurrentWorkUi;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement;
using GameLogicScripts.GlobalWorldManagement;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.PlayerPdaUi
{
    public class UiWorkLocationsView : UiBaseWidgetView
    {
        [SerializeField]
        private UiCurrentWorkView _currentWorkView;
        
        [SerializeField]
        private GameObject _viewsRoot;
        
        private PlayerWorkController _workController;
        
        protected override void OnInitialize()
        {
            // The current-work view is initialized first because both branches below enable,
            // disable or fill it.
            _currentWorkView.Initialize();
            
            _workController = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerWorkController;

            
            
            // The choice is made once, here; a later change of work state does not rebuild the
            // list or swap views in this widget.
            if (!_workController.IsOnWorkNow())
            {
                CreateWorkLocationsViews();
                _currentWorkView.Disable(false);
            }
            else
            {
                _viewsRoot.gameObject.SetActive(false);
                _currentWorkView.Enable();
                _currentWorkView.SetWorkLocation(_workController.GetCurrentWorkLocation());
            }
        }


        protected override void OnWidgetEnable()
        {
            UpdateCurrentView();
        }

        protected override void OnRefreshView()
        {
            UpdateCurrentView();
        }


        private void CreateWorkLocationsViews()
        {
            var itemsList = UiSlideScreenView.Create(_viewsRoot);

            itemsList.SetAdapter(new WorkLocationsSlideScreenAdapter(_workController.GetAllWorkLocations()));
            
            itemsList.InitPageSelector();
        }

        private void UpdateCurrentView()
        {
            if (_currentWorkView.IsEnabled())
            {
                _currentWorkView.UpdateView();
            }
        }
    }
}
