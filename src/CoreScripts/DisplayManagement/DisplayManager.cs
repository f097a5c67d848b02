/*
 * Single entry point for the game's UI. It forwards screen, dialog, panel and tooltip requests to
 * a UiScreenController found in the scene, keeps the loader and full-screen text panels, and
 * tracks which views are active. Views flagged as camera independent switch the main camera off
 * while any of them is registered, and back on when the last one leaves. Initialize must run
 * first, because it creates the atlas manager, finds and initializes the screen controller, loads
 * the color schemes and shows the main loading screen.
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.DisplayManagement.UiManagement.ColorSchemeManagement;
using CoreScripts.DisplayManagement.UiManagement.SpiteAtlasManagement;
using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers;
using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers.WidgetsUi;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using UnityEngine;

namespace CoreScripts.DisplayManagement
{
    public class DisplayManager : MonoBehaviour
    {
        public static DisplayManager Instance { get; private set; }

        private UiScreenController _uiScreenController;
        private LoaderScreen _currentLoaderScreen;
        /// <summary>
        /// Cached result of the UI root's pixel-size adjustment for the last screen height passed
        /// in.
        /// </summary>
        private float _uiPixelSizeAdjustement;

        public AtlasManager AtlasManager { get; private set; }
        public Camera CurrentMainCamera { get; private set; }

        /// <summary>
        /// Views added through the camera-independent methods appear in both lists.
        /// </summary>
        private List<UiBaseView> _activeViews = new List<UiBaseView>();
        private List<UiBaseView> _activeCameraIndependentViews = new List<UiBaseView>();

        public void Initialize()
        {
            // A second instance logs an error, destroys its own GameObject and returns, leaving
            // the first one in place.
            if (Instance != null)
            {
                Debug.LogError("Attempt of creating second Display Manager");
                Destroy(gameObject);
                return;
            }

            Instance = this;
            AtlasManager = new AtlasManager();
            _uiScreenController = FindObjectOfType<UiScreenController>();

            _uiScreenController.Initialize();
            
            // Color schemes are loaded before any screen is shown, so color setters on the first
            // screen find a current scheme.
            var colorSchemesJson = new JSONObject(ReferencesManager.Instance.GetReference(ReferencesNames.GameColorSchemes));
            GameColorSchemesData.Initialize(colorSchemesJson);
            // Falls back to the "default" scheme if the data has no "light_blue" entry.
            GameColorSchemesData.SetColorScheme("light_blue");
            
            ShowScreenView("MainLoadingPauseScreenView");

            // Uses the current screen height, so call UpdateUiPixelSizeAdjustement again when it
            // changes.
            UpdateUiPixelSizeAdjustement(Screen.height);
        }

        public void ShowLoader(bool withControlButtons)
        {
            // Showing the loader forgets every tracked view, including camera-independent ones,
            // without changing the camera's enabled state.
            ResetAllActiveViews();
            if (_currentLoaderScreen != null)
            {
                // An existing loader is destroyed so that only one is kept.
                _currentLoaderScreen.ManualDestroy();
            }

            // Yields null if the panel is not a LoaderScreen, in which case progress updates and
            // hiding do nothing.
            _currentLoaderScreen = ShowPanelView("Loader", new Dictionary<string, object>
            {
                {"with_control_buttons", withControlButtons}
            }, true) as LoaderScreen;
        }

        public void UpdateLoaderProgress(float fillAmount)
        {
            if (_currentLoaderScreen != null)
            {
                _currentLoaderScreen.SetProgressBarFillAmount(fillAmount);
            }
        }

        public void HideLoader()
        {
            // Hiding also drops the reference, so a later ShowLoader creates a fresh panel.
            if (_currentLoaderScreen != null)
            {
                _currentLoaderScreen.HideScreen();
                _currentLoaderScreen = null;
            }
        }
        
        public void ShowFullScreenText(string text, float fadeInTime, float showTime, float fadeOutTime)
        {
            // Expects the "FullScreenText" panel to be a FullScreenTextController.
            var fullScreenTextController = ShowPanelView("FullScreenText", null, true) as FullScreenTextController;
            fullScreenTextController.ShowText(text, fadeInTime, showTime, fadeOutTime);
        }

        public void InitializeGameMenu()
        {
            ShowScreenView("GamePlayScreen");
        }

        public void SetMainCamera(Camera currentMainCamera)
        {
            CurrentMainCamera = currentMainCamera;
        }
        
        public void EnableMainCamera()
        {
            // Does nothing until a camera has been set through SetMainCamera.
            if (CurrentMainCamera != null)
            {
                CurrentMainCamera.enabled = true;
            }
        }
        
        public void DisableMainCamera()
        {
            if (CurrentMainCamera != null)
            {
                CurrentMainCamera.enabled = false;
            }
        }

        public void ManualUpdate(float deltaTime)
        {
            _uiScreenController.ManualUpdate(deltaTime);
        }

        public void AddActiveCameraIndependentView(UiBaseView view)
        {
            // The view is also tracked as a normal active view, and adding it switches the main
            // camera off.
            AddActiveView(view);
            if (!_activeCameraIndependentViews.Contains(view))
            {
                _activeCameraIndependentViews.Add(view);
            }

            if (_activeCameraIndependentViews.Count > 0)
            {
                DisableMainCamera();
            }
        }
        
        public void RemoveActiveCameraIndependentView(UiBaseView view)
        {
            RemoveActiveView(view);
            if (_activeCameraIndependentViews.Contains(view))
            {
                _activeCameraIndependentViews.Remove(view);
            }

            // The camera comes back on only when no camera-independent view remains. For example,
            // with two open, closing one keeps the camera off.
            if (_activeCameraIndependentViews.Count == 0)
            {
                EnableMainCamera();
            }
        }

        public void AddActiveView(UiBaseView view)
        {
            if (!_activeViews.Contains(view))
            {
                _activeViews.Add(view);
            }
        }
        
        public void RemoveActiveView(UiBaseView view)
        {
            if (_activeViews.Contains(view))
            {
                _activeViews.Remove(view);
            }
        }

        public void ResetAllActiveViews()
        {
            _activeViews.Clear();
            _activeCameraIndependentViews.Clear();
        }

        public float GetUiPixelSizeAdjustement()
        {
            return _uiPixelSizeAdjustement;
        }

        public void UpdateUiPixelSizeAdjustement(int screenHeight)
        {
            _uiPixelSizeAdjustement = _uiScreenController.UIRoot.GetPixelSizeAdjustment(screenHeight);
        }

        public UiBaseScreenView ShowScreenView(string viewPrefabName)
        {
            return _uiScreenController.ShowScreenView(viewPrefabName);
        }
        
        public UiBaseScreenView GetCurrentScreenView()
        {
            return _uiScreenController.GetCurrentScreenView();
        }
        
        public void ShowCurrentScreenView()
        {
            _uiScreenController.ShowCurrentScreenView();
        }

        public void HideCurrentScreenView()
        {
            _uiScreenController.HideCurrentScreenView();
        }

        public UiBaseDialogView ShowDialogView(string viewPrefabName, Dictionary<string, object> showParams = null)
        {
            return _uiScreenController.ShowDialogView(viewPrefabName, showParams);
        }

        public UiBasePanelView ShowPanelView(string viewPrefabName, Dictionary<string, object> showParams = null,
            bool showInSpecialRoot = false)
        {
            return _uiScreenController.ShowPanelView(viewPrefabName, showParams);
        }

        public UIbaseTooltip ShowTooltip(UiTooltipType tooltipType, Dictionary<string, object> showParams = null)
        {
            return _uiScreenController.ShowTooltip(tooltipType, showParams);
        }
    }
}
