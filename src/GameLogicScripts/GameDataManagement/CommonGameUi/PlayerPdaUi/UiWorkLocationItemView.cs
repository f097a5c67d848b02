/*
 * One work location card in the player's work list. SetLocationModel fills the icon, name,
 * description and maximum reward from the location's template and its work quest. A click opens
 * WorkInteractionDialogView, with the dialog type chosen by whether the player has enough money to
 * enter. The value the dialog closes with decides whether the player goes to that location.
 * OnInitialize must run before clicks are handled, and SetLocationModel must run before the first
 * click.
 */
using System.Collections.Generic;
using CoreScripts.DisplayManagement;
using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers.WidgetsUi;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.RealtyManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement.WorkQuestsManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.PlayerPdaUi
{
    public class UiWorkLocationItemView : UiBaseWidgetView
    {
        [SerializeField]
        private UISprite _locationIconSprite;
        
        [SerializeField]
        private UILabel _locationNameLabel;
        
        [SerializeField]
        private UILabel _workDescriptionLabel;
        
        [SerializeField]
        private UILabel _maxRewardLabel;


        public WorkLocationController WorkLocationController;

        private UiWorkInteractionDialogView _houseInteractionDialog;
        
        protected override void OnInitialize()
        {
            UIEventListener.Get(this.gameObject).onClick += OnItemClicked;
        }

        public void SetLocationModel(WorkLocationController workLocationController)
        {
            WorkLocationController = workLocationController;

            GameHelper.SetSprite(_locationIconSprite, WorkLocationController.GetTemplate().IconName);
            GameHelper.SetSpriteSizeByHeight(_locationIconSprite, 290, 500);
            
            _locationNameLabel.text = Localization.Get(WorkLocationController.GetTemplate().LocalizedName);
            _workDescriptionLabel.text = Localization.Get(WorkLocationController.GetTemplate().LocalizedDescription);

            // The reward shown is the full reward of the quest the template names; a
            // FullRewardPrice of 120 displays +120$.
            var quest = PlayerQuestManager.QuestTemplates[workLocationController.GetTemplate().WorkQuest]; 
            
            _maxRewardLabel.text = "+" + quest.FullRewardPrice + "$";
        }

        private void OnItemClicked(GameObject go)
        {
            // Defaults to the money-requirement dialog and switches to Ok only when
            // IsEnoughMoneyToEnter returns true.
            var requirement = WorkInteractionDialogType.MoneyRequirement;

            if (WorkLocationController.IsEnoughMoneyToEnter())
            {
                requirement = WorkInteractionDialogType.Ok;
            }
            
            // Besides the text key, title key and depth, the dialog receives the chosen type, this
            // location's controller and its money requirement.
            var dialogParams = new Dictionary<string, object>()
            {
                {"text", "ui-confirm_delete_progress"},
                {"title", "ui-warning"},
                {"depth", 5002},
                {"dialog_type", requirement},
                {"house_controller", WorkLocationController},
                {"money_requirement", WorkLocationController.GetMoneyRequirement()}
            };

            // The as-cast gives null if the shown view is not a UiWorkInteractionDialogView, and
            // the subscription on the next line then throws.
            _houseInteractionDialog = DisplayManager.Instance.ShowDialogView("WorkInteractionDialogView", dialogParams) as UiWorkInteractionDialogView;

            _houseInteractionDialog.OnWindowClosedAction += OnWorkInteractionDialogClosed;
            
        }
        
        /// <summary>
        /// Only the value go_to_work sends the player to the location; close and any other value
        /// leave the location untouched.
        /// </summary>
        public void OnWorkInteractionDialogClosed(string value)
        {
            
            if (value == "go_to_work")
            { 
                WorkLocationController.GoToWorkLocation();
            }
            else if (value == "close")
            { 
                
            }
        }
        
    }
}
