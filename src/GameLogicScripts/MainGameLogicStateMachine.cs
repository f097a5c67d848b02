/*
 * Defines the states of the main game-logic machine; each state reaches the manager through
 * StateParams. Both init states load the world state, and the new-game state first wipes saved
 * component data and the tutorial flag. After a level scene loads, the restore state sets up the
 * menu, world controller and settings, then jumps straight to the local level state. That state
 * hides the loader, updates the world controller every frame and notifies it when the level is
 * left. EmptyGameState does nothing and serves as a parking state before a scene is left.
 */
using CoreScripts;
using CoreScripts.DataManagement.GameUtilitiesManagement.FiniteStateMachine;
using CoreScripts.DataManagement.SaveLoadManagement;
using CoreScripts.DisplayManagement;
using UnityEngine;

namespace GameLogicScripts
{
    /// <summary>
    /// Has no overrides; entering it matters only because the previous state's Exit runs.
    /// </summary>
    public class EmptyGameState : FsmBaseState<MainGameLogicManager>
    {
    }

    public class GameLogicWaitForLoadingSceneState : FsmBaseState<MainGameLogicManager>
    {
        public override void Enter()
        {
            DisplayManager.Instance.ShowLoader(false);
        }
    }

    public class GameLogicContinueGameInitState : FsmBaseState<MainGameLogicManager>
    {
        public override void Enter()
        {
            StateParams.GlobalWorldController.LoadWorldState();
        }
    }
    
    public class GameLogicStartNewGameInitState : FsmBaseState<MainGameLogicManager>
    {
        public override void Initialize()
        {
            // Deleting the tutorial key makes the tutorial dialog show again in the next local
            // level.
            ClearAllSavedData();
        }

        public override void Enter()
        {
            StateParams.GlobalWorldController.LoadWorldState();
        }

        private void ClearAllSavedData()
        {
            SaveLoadManager.Instance.SceneComponentSaver.ClearAllComponentsData();
            SaveLoadManager.Instance.CommonComponentSaver.ClearAllComponentsData();
            PlayerPrefs.DeleteKey("TutorialWindowShow");
        }
    }
    
    public class GameLogicRestoreLevelFromSaveState : FsmBaseState<MainGameLogicManager>
    {
        public override void Enter()
        {
            DisplayManager.Instance.InitializeGameMenu();
            StateParams.GlobalWorldController.OnLocalLevelLoaded();

            GameManager.Instance.DataManager.ResourcesManager.SettingsManager.ApplySettingsInGameLevel();
            
            // Moves on from inside Enter, so this state is passed through within a single
            // transition.
            GoTo<GameLogicLocalLevelState>();
        }
    }

    public class GameLogicLocalLevelState : FsmBaseState<MainGameLogicManager>
    {
        public override void Enter()
        {
            DisplayManager.Instance.HideLoader();
            ShowTutorialDialogIfNeeded();
        }

        public override void ManualUpdate(float delta)
        {
            StateParams.GlobalWorldController.ManualUpdate(delta);
        }

        public override void Exit()
        {
            StateParams.GlobalWorldController.OnLocalLevelUnload();
        }

        private void ShowTutorialDialogIfNeeded()
        {
            // Only the key's presence is checked; the stored value 1 is never read.
            if (!PlayerPrefs.HasKey("TutorialWindowShow"))
            {
                DisplayManager.Instance.ShowDialogView("TutorialDialogView", null);
                PlayerPrefs.SetInt("TutorialWindowShow", 1);
            }
        }
    }
    
    public class MainGameLogicStateMachine : FiniteStateMachine<MainGameLogicManager>
    {
        public MainGameLogicStateMachine(MainGameLogicManager mainGameLogicManager) : base(mainGameLogicManager)
        {
        }

        public override void Activate()
        {
        }
    }
}
