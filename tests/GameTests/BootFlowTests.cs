/*
 * Drives the game's boot sequence end to end on the engine stubs. Each test calls Boot, advances
 * simulated time with Engine.Run or Engine.Step, and then checks the loader screen, the active
 * scene, the level's on-location state, the current screen view and the open dialogs through the
 * game's singleton managers. The timings bracket an automatic continue from the loader: nothing is
 * on location after about 2.5 seconds, while the home level is up after 3.5. LoaderPart and
 * DialogNames read the objects that exist at the moment of the call, so each check reflects only
 * the frame reached so far.
 */
using System.Collections.Generic;
using System.Linq;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using CoreScripts.DataManagement.SaveLoadManagement;
using CoreScripts.DisplayManagement;
using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers;
using GameLogicScripts;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using GameLogicScripts.GlobalWorldManagement.LevelManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    public class BootFlowTests : GameTestBase
    {
        /// <summary>
        /// Finds the first LoaderScreen and walks the slash-separated path below it. Find returns
        /// null for a path that does not match, and reading gameObject then fails, so callers may
        /// ask only while the loader and that path exist.
        /// </summary>
        private static GameObject LoaderPart(string path)
        {
            return Object.FindObjectOfType<LoaderScreen>().transform.Find(path).gameObject;
        }

        private static string[] DialogNames()
        {
            return Object.FindObjectsOfType<UiBaseDialogView>().Select(dialog => dialog.name).ToArray();
        }

        [Fact]
        public void Boot_ShowsLoaderWithButtons_ThenContinuesIntoTheHomeLevelAfterThreeSeconds()
        {
            var loadedScenes = new List<string>();
            // The handler is subscribed before Boot so that it also records the first load.
            // loadedScenes keeps the names in order, so any second load would show up as an extra
            // entry and fail the equality check below.
            SceneManager.sceneLoaded += (scene, mode) => loadedScenes.Add(scene.name);
            Boot();
            Engine.Step();

            Assert.True(LoaderPart("ControlButtons").activeSelf);
            Assert.Equal("MainLoadingPauseScreenView", DisplayManager.Instance.GetCurrentScreenView().name);

            // Together with the one Step above, 2.5 seconds stays under the three-second delay, so
            // the level must not be on location yet. The next second takes the total past it.
            Engine.Run(2.5f);
            Assert.False(LevelManager.Instance.IsOnLocation());

            Engine.Run(1f);
            // Once the automatic continue has happened, StopLoading returns false. Compare the
            // test below, where the same call made one second in returns true.
            Assert.False(MainGameLogicManager.Instance.StopLoading());
            Assert.Equal(new[] { "HomeLevel" }, loadedScenes);
            Assert.True(LevelManager.Instance.IsOnLocation());
            Assert.Equal("GamePlayScreen", DisplayManager.Instance.GetCurrentScreenView().name);
            Assert.Contains("Settings applied in game level", Log);
            Assert.Null(Object.FindObjectOfType<LoaderScreen>());
            Assert.Equal(new[] { "TutorialDialogView" }, DialogNames());

            // After Restart the flow again reaches the level within four seconds, but no dialog
            // opens, so the tutorial is expected only on the first run.
            Restart();
            Engine.Run(4f);
            Assert.True(LevelManager.Instance.IsOnLocation());
            Assert.Empty(DialogNames());
        }

        [Fact]
        public void NewGame_FromTheLoaderButton_ClearsEveryListedSaveAndTheTutorialKey_LeavesTheWallet_ThenLoadsTheWorld()
        {
            // These are the modules a new game must clear. common_component_unlisted is also
            // written below but is left out of this list, and hard_currency holds the wallet, so
            // both are expected to survive.
            string[] cleared =
            {
                "common_component_global_ambience", "common_component_player", "common_component_realty_controller",
                "common_component_work_controller", "common_component_quest_manager", "common_component_skills_manager",
                "home_house_manager", "home_furniture_items_manager", "home_wall_furniture_items_manager",
                "home_ceiling_items_manager", "home_interior_placer_items_manager",
                "home_surface_placing_items_manager", "home_grass_manager", "home_outside_space_manager"
            };
            // The new game's own first autosave may write a listed module again, so each holds
            // either nothing or a save that is not this one.
            const string oldSave = "{\"from\":\"the last game\"}";
            foreach (string module in cleared.Append("common_component_unlisted"))
            {
                FileReadWriteSaveHelper.Instance.WriteSync(module, oldSave, "SAVE_FILE_PASSWORD_PLACEHOLDER");
            }
            FileReadWriteSaveHelper.Instance.WriteSync("hard_currency", "{\"amount\":300}", "SAVE_FILE_PASSWORD_PLACEHOLDER");
            // The key is set before boot so the test can show that the new game removes it; that
            // is why the tutorial dialog is asserted again at the end.
            PlayerPrefs.SetInt("TutorialWindowShow", 1);
            Boot();
            Engine.Run(1f);

            GameObject newGameButton = LoaderPart("ControlButtons/NewGameButton");
            // Calls the click handler registered on the loader's NewGameButton directly, as a
            // click would.
            UIEventListener.Get(newGameButton).onClick(newGameButton);
            Engine.Run(1f);

            Assert.DoesNotContain(cleared, module => FileReadWriteSaveHelper.Instance.ReadSync(module, "SAVE_FILE_PASSWORD_PLACEHOLDER") == oldSave);
            Assert.Equal(oldSave, FileReadWriteSaveHelper.Instance.ReadSync("common_component_unlisted", "SAVE_FILE_PASSWORD_PLACEHOLDER"));
            // The wallet was written with 300, so a price of 301 must be refused; this shows the
            // amount was not raised.
            Assert.False(HardCurrency.Instance.PayPrice(301));
            Assert.True(LevelManager.Instance.IsOnLocation());
            Assert.Equal(new[] { "TutorialDialogView" }, DialogNames());
            Assert.False(MainGameLogicManager.Instance.StopLoading());
        }

        [Fact]
        public void StopLoading_WithinThreeSeconds_CancelsTheAutomaticContinue()
        {
            Boot();
            Engine.Run(1f);

            // Called one second into the countdown, StopLoading reports true. Five more seconds
            // then pass without the level loading, and the loader's buttons stay visible.
            Assert.True(MainGameLogicManager.Instance.StopLoading());
            Engine.Run(5f);

            Assert.False(LevelManager.Instance.IsOnLocation());
            Assert.True(LoaderPart("ControlButtons").activeSelf);
        }

        [Fact]
        public void LoadNewScene_ShowsLoaderWithoutButtons_AndLeavingUnloadsTheLevel()
        {
            Boot();
            Engine.Run(4f);

            // The checks that follow run right after the call, with no time advanced: the loader's
            // buttons are already hidden and the location has been left. The new scene becomes
            // active within the next second.
            MainGameLogicManager.Instance.LoadNewScene("OtherLevel");
            Assert.False(LoaderPart("ControlButtons").activeSelf);
            Assert.False(LevelManager.Instance.IsOnLocation());

            Engine.Run(1f);
            Assert.Equal("OtherLevel", SceneManager.GetActiveScene().name);
            Assert.True(LevelManager.Instance.IsOnLocation());
            Assert.Null(Object.FindObjectOfType<LoaderScreen>());

            // An object pushed into the level's object pool is expected to be destroyed when the
            // scene is left, after a single Step. The test checks this with pooled == null.
            var pooled = new GameObject("Pooled").AddComponent<PoolObjectProbe>();
            LevelManager.Instance.ObjectPoolController.Push("probe", pooled);
            MainGameLogicManager.Instance.PrepareToLeaveScene();
            Engine.Step();

            Assert.False(LevelManager.Instance.IsOnLocation());
            Assert.True(pooled == null);
        }
    }
}
