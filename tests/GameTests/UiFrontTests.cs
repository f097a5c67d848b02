/*
 * Checks the display manager against the booted UI. It covers colour scheme choice and fallback,
 * the first screen, the loader panel and its progress bar, and screen, dialog and panel views
 * built from prefabs. It also covers the timed full-screen text and the rule that the main camera
 * is off while a camera-independent view is active. Most tests boot, stop the automatic continue
 * and register a fresh main camera so that camera switching can be seen. Destroyed objects are
 * gone only after Engine.FlushDestroyed or a run of frames, so tests flush before looking for
 * them.
 */
using System.Collections.Generic;
using System.Reflection;
using CoreScripts.DisplayManagement;
using CoreScripts.DisplayManagement.UiManagement.ColorSchemeManagement;
using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers;
using GameLogicScripts;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class UiFrontTests : GameTestBase
    {
        /// <summary>
        /// Scheme colour given as hex channels divided by 255; the first screen's background sprite
        /// is expected to carry it.
        /// </summary>
        private static readonly Color LightBlueBackground = new Color(0xD6 / 255f, 0xEC / 255f, 0xFA / 255f, 1f);

        private static DisplayManager Display => DisplayManager.Instance;

        /// <summary>Boots and stops the automatic continue, so the UI stays as the test leaves it.</summary>
        private Camera BootWithMainCamera()
        {
            Boot();
            // Stopping the load keeps the continue flow from replacing the screen the test works
            // on.
            MainGameLogicManager.Instance.StopLoading();
            Camera camera = new GameObject("MainCamera").AddComponent<Camera>();
            Display.SetMainCamera(camera);
            return camera;
        }

        [Fact]
        public void Initialize_ChoosesLightBlue_ShowsTheFirstScreenTinted_AndTakesThePixelAdjustment()
        {
            Boot();

            Assert.Equal("light_blue", GameColorSchemesData.GetCurrentScheme().Name);
            UiBaseScreenView screen = Display.GetCurrentScreenView();
            Assert.Equal("MainLoadingPauseScreenView", screen.name);
            Assert.Equal(LightBlueBackground, screen.transform.Find("Background").GetComponent<UISprite>().color);
            // The adjustment starts at 1 and reads 2 after an update with 540.
            Assert.Equal(1f, Display.GetUiPixelSizeAdjustement());
            Display.UpdateUiPixelSizeAdjustement(540);
            Assert.Equal(2f, Display.GetUiPixelSizeAdjustement());

            DisplayManager first = Display;
            // A second manager initialised later leaves the existing instance and its current
            // screen in place.
            new GameObject("SecondDisplay").AddComponent<DisplayManager>().Initialize();
            Assert.Same(first, Display);
            Assert.Same(screen, Display.GetCurrentScreenView());
        }

        [Fact]
        public void ShowLoader_ReplacesThePreviousOne_ProgressMovesItsBar_UntilItIsHidden()
        {
            Camera camera = BootWithMainCamera();
            Display.ShowLoader(true);
            // The second call replaces the first loader, and its false argument hides the control
            // buttons.
            Display.ShowLoader(false);
            // Flushing removes the replaced loader, so exactly one remains to be found.
            Engine.FlushDestroyed();

            LoaderScreen loader = Assert.Single(Object.FindObjectsOfType<LoaderScreen>());
            Assert.False(loader.transform.Find("ControlButtons").gameObject.activeSelf);
            // The main camera is off while the loader is shown.
            Assert.False(camera.enabled);
            UISprite bar = loader.transform.Find("ProgressBar").GetComponent<UISprite>();
            Display.UpdateLoaderProgress(0.4f);
            Assert.Equal(0.4f, bar.fillAmount);

            Display.HideLoader();
            // After hiding, progress updates reach no loader, so the bar keeps 0.4.
            Display.UpdateLoaderProgress(0.9f);
            Engine.FlushDestroyed();
            Assert.Equal(0.4f, bar.fillAmount);
            Assert.True(camera.enabled);
            Assert.Null(Object.FindObjectOfType<LoaderScreen>());
        }

        [Fact]
        public void Views_OneCurrentScreen_DialogsAndPanelsFromTheirPrefabs_FullScreenTextFadesInHoldsAndOut()
        {
            BootWithMainCamera();
            UiBaseScreenView first = Display.GetCurrentScreenView();
            UiBaseScreenView gamePlay = Display.ShowScreenView("GamePlayScreen");
            Engine.FlushDestroyed();
            // Unity's equality reports a destroyed object as null, so the replaced first screen
            // compares equal to null.
            Assert.True(first == null);
            Assert.Same(gamePlay, Display.GetCurrentScreenView());
            Display.HideCurrentScreenView();
            Assert.False(gamePlay.gameObject.activeSelf);
            Display.ShowCurrentScreenView();
            Assert.True(gamePlay.gameObject.activeSelf);

            UiBaseDialogView dialog = Display.ShowDialogView("TutorialDialogView");
            Assert.Equal("ui-tutorial_text", dialog.transform.Find("Text").GetComponent<UILabel>().text);
            dialog.Close();
            Engine.FlushDestroyed();
            Assert.Null(Object.FindObjectOfType<UiBaseDialogView>());
            // Panel parameters arrive as a name-to-value dictionary; with_control_buttons set to
            // false hides the buttons, as ShowLoader(false) does.
            var panel = (LoaderScreen) Display.ShowPanelView("Loader", new Dictionary<string, object> { { "with_control_buttons", false } });
            Assert.False(panel.transform.Find("ControlButtons").gameObject.activeSelf);

            // Fade in 1 s, hold 2 s, fade out 1 s. Alpha is 0 at the start, about 0.5 at 0.5 s, 1
            // at 2 s and about 0.5 again at 3.5 s, and the controller is gone by 4.5 s.
            Display.ShowFullScreenText("ui-day_two", 1f, 2f, 1f);
            UILabel text = Object.FindObjectOfType<FullScreenTextController>().transform.Find("Text").GetComponent<UILabel>();
            Assert.Equal("ui-day_two", text.text);
            Assert.Equal(0f, text.alpha);
            Engine.Run(0.5f);
            Assert.InRange(text.alpha, 0.4f, 0.6f);
            Engine.Run(1.5f);
            Assert.Equal(1f, text.alpha);
            Engine.Run(1.5f);
            Assert.InRange(text.alpha, 0.4f, 0.6f);
            Engine.Run(1f);
            Assert.Null(Object.FindObjectOfType<FullScreenTextController>());
        }

        [Fact]
        public void MainCamera_IsOffWhileAnyCameraIndependentViewIsActive_CountingEachViewOnce()
        {
            Camera camera = BootWithMainCamera();
            UiBaseDialogView dialog = Display.ShowDialogView("TutorialDialogView");

            // Adding the same view twice counts it once.
            Display.AddActiveCameraIndependentView(dialog);
            Display.AddActiveCameraIndependentView(dialog);
            // Removing a view that was never added, and hiding the loader, leave the camera off
            // while the dialog is still counted.
            Display.RemoveActiveCameraIndependentView(Display.GetCurrentScreenView());
            Display.HideLoader();
            Assert.False(camera.enabled);

            // One removal turns the camera back on, which holds only if the two adds counted once.
            Display.RemoveActiveCameraIndependentView(dialog);
            Assert.True(camera.enabled);
        }

        [Fact]
        public void ColourSetters_TakeTheirWidgetTypesColour_AndKeepTheirOwnUnderDefault()
        {
            Boot();
            var panel = new GameObject("SchemePanel");
            // Components added to an inactive object get no Awake or OnEnable until it is
            // activated, so the private widget type can be set through reflection first.
            panel.SetActive(false);
            var mesh = panel.AddComponent<MeshRenderer>();
            mesh.sharedMaterial = new Material();
            var setter = panel.AddComponent<UiMaterialColorSchemeSetter>();
            typeof(UiMaterialColorSchemeSetter).GetField("_widgetType", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(setter, "button");
            panel.SetActive(true);
            // After activation, the material colour is the current scheme's button colour.
            Assert.Equal(new Color(0x4F / 255f, 0xA3 / 255f, 0xE0 / 255f, 1f), mesh.materials[0].color);

            // An unknown scheme name falls back to the default scheme.
            GameColorSchemesData.SetColorScheme("no_such_scheme");
            Assert.Equal("default", GameColorSchemesData.GetCurrentScheme().Name);
            // A screen shown after the switch takes its background colour from the default scheme.
            UiBaseScreenView screen = Display.ShowScreenView("MainLoadingPauseScreenView");
            Assert.Equal(new Color(0x80 / 255f, 0x80 / 255f, 0x80 / 255f, 1f), screen.transform.Find("Background").GetComponent<UISprite>().color);
        }
    }
}
