/*
 * Fills a work place's dialog from its show parameters and turns its two buttons into one closing
 * result. OnInitialize reads the title and text keys, the dialog type and the money amount. It
 * shows either the go-to-work button or the money label, and hooks both buttons to CloseWith.
 */
using System;
using System.Collections.Generic;
using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.PlayerPdaUi
{
    /// <summary>
    /// The dialog of a work place: "Ok" offers to go to work, "MoneyRequirement" shows the money
    /// the work asks for instead. Closing it tells OnWindowClosedAction "go_to_work" or "close".
    /// </summary>
    public class UiWorkInteractionDialogView : UiBaseDialogView
    {
        [SerializeField]
        private UILabel _titleLabel;

        [SerializeField]
        private UILabel _textLabel;

        [SerializeField]
        private UILabel _moneyRequirementLabel;

        [SerializeField]
        private GameObject _goToWorkButton;

        [SerializeField]
        private GameObject _closeButton;

        public Action<string> OnWindowClosedAction;

        protected override void OnInitialize(Dictionary<string, object> showParams)
        {
            // showParams must hold "title", "text", "dialog_type" and "money_requirement". A
            // missing key throws KeyNotFoundException, and a value of the wrong type throws
            // InvalidCastException.
            _titleLabel.text = Localization.Get((string) showParams["title"]);
            _textLabel.text = Localization.Get((string) showParams["text"]);
            bool canGo = (WorkInteractionDialogType) showParams["dialog_type"] == WorkInteractionDialogType.Ok;
            _goToWorkButton.SetActive(canGo);
            _moneyRequirementLabel.gameObject.SetActive(!canGo);
            // The label is filled even while hidden; the value is written as it stands, so 150
            // becomes "150$".
            _moneyRequirementLabel.text = showParams["money_requirement"] + "$";

            UIEventListener.Get(_goToWorkButton).onClick += go => CloseWith("go_to_work");
            UIEventListener.Get(_closeButton).onClick += go => CloseWith("close");
        }

        private void CloseWith(string value)
        {
            // Close runs before the callback, so the listener gets the result after the dialog is
            // already closed.
            Close();
            OnWindowClosedAction?.Invoke(value);
        }
    }
}
