using System.Collections.Generic;
using CoreScripts.DisplayManagement;
using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts
{
    /// <summary>
    /// The loading panel: a progress bar and, on the first loader, the new game and continue
    /// buttons. It covers the game, so it counts as a camera-independent view while shown.
    /// </summary>
    public class LoaderScreen : UiBasePanelView
    {
        [SerializeField] private UISprite _progressBar;
        [SerializeField] private GameObject _controlButtons;
        [SerializeField] private GameObject _newGameButton;
        [SerializeField] private GameObject _continueButton;

        protected override void OnInitialize(Dictionary<string, object> showParams)
        {
            _controlButtons.SetActive((bool) showParams["with_control_buttons"]);
            UIEventListener.Get(_newGameButton).onClick += OnNewGameClick;
            UIEventListener.Get(_continueButton).onClick += OnContinueClick;
            SetProgressBarFillAmount(0f);
            DisplayManager.Instance.AddActiveCameraIndependentView(this);
        }

        public void SetProgressBarFillAmount(float fillAmount)
        {
            _progressBar.fillAmount = fillAmount;
        }

        public void HideScreen()
        {
            DisplayManager.Instance.RemoveActiveCameraIndependentView(this);
            Hide();
            ManualDestroy();
        }

        /// <summary>
        /// The buttons act only while the automatic continue is still pending.
        /// </summary>
        private void OnNewGameClick(GameObject button)
        {
            if (MainGameLogicManager.Instance.StopLoading())
            {
                MainGameLogicManager.Instance.StartNewGame();
            }
        }

        private void OnContinueClick(GameObject button)
        {
            if (MainGameLogicManager.Instance.StopLoading())
            {
                MainGameLogicManager.Instance.ContinueLoadingGame();
            }
        }
    }
}
