/*
 * Shows, hides and tears down the PDA panel for the PDA tool, creating it on first activation and
 * reusing it afterwards. DestroyUi drops the reference, so the next ActivateUi builds a fresh
 * panel.
 */
using CoreScripts.DisplayManagement;
using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers;
using GameLogicScripts.GameDataManagement.CommonGameUi.PlayerPdaUi;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.PlayerPda
{
    public class PlayerPdaController : ToolBaseController
    {
        /// <summary>
        /// Null until the first ActivateUi and again after DestroyUi.
        /// </summary>
        private UiBasePanelView _pdaUi;

        public void ActivateUi()
        {
            if (_pdaUi == null)
            {
                _pdaUi = DisplayManager.Instance.ShowPanelView("PlayerPdaPanel");
            }
            else
            {
                _pdaUi.Show();
            }
        }

        public void SwitchToSettingsTab()
        {
            // Does nothing before the panel has been created.
            if (_pdaUi != null)
            {
                UiPlayerPdaPanel playerPdaPanel = _pdaUi as UiPlayerPdaPanel;
                playerPdaPanel.SwitchTab("settings");
            }
        }

        public void DeactivateUi()
        {
            _pdaUi.Hide();
        }

        public void DestroyUi()
        {
            if (_pdaUi != null)
            {
                _pdaUi.ManualDestroy();
                _pdaUi = null;
            }
        }
    }
}
