/*
 * Bootstraps the game's top-level flow: a singleton component builds the game-logic state machine
 * and a child object that hosts the scene manager and the world controller. It then shows the
 * loader and starts a three-second wait that switches to the continue-game state unless
 * StopLoading cancels it first. Public methods drive the state machine. LoadNewScene enters a
 * waiting state before asking the scene manager to load, and a finished game-level scene moves the
 * machine on to restoring from save. Initialize must run before any other call, because the
 * machine and scene manager are created there; it also starts the Firebase dependency check and
 * the Play Games login.
 */
using System.Collections;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.DisplayManagement;
using Firebase.Analytics;
using GameLogicScripts.GameScenesManagement;
using GameLogicScripts.GlobalWorldManagement;
using Plugins.Android;
using UnityEngine;

namespace GameLogicScripts
{
    public class MainGameLogicManager : MonoBehaviour
    {
        public static MainGameLogicManager Instance { get; private set; }
        
        public GlobalWorldController GlobalWorldController { get; private set; }
        
        private MainGameLogicStateMachine _gameLogicStateMachine;

        private GameScenesManager _gameScenesManager;

        private Coroutine _waitCoroutine;

        /// <summary>
        /// Order matters: the state machine must exist before the scene manager's load-complete
        /// handler can fire, and the world controller is added to the object that
        /// InitializeGameScenesManager returns.
        /// </summary>
        public void Initialize()
        {
            SetInstance();
            InitializeGameLogicStateMachine();
            GameObject gameLogicObject = InitializeGameScenesManager();
            InitializeGUIControllersManager(gameLogicObject);
            
            ShowBaseLoader();
            StartWaitCurrentProcess();

            InitializePlayGames();
        }

        public void ManualUpdate(float deltaTime)
        {
            // Each frame's time goes only to whichever state is current, so per-frame work happens
            // only in states that override ManualUpdate.
            _gameLogicStateMachine.CurrentState.ManualUpdate(deltaTime);
        }

        /// <summary>
        /// Returns true only while the three-second wait is still pending. Once it is stopped,
        /// nothing enters a game state automatically, so the caller must pick ContinueLoadingGame
        /// or StartNewGame itself.
        /// </summary>
        public bool StopLoading()
        {
            if (_waitCoroutine != null)
            {
                StopCoroutine(_waitCoroutine);
                _waitCoroutine = null;
                return true;
            }

            return false;
        }

        public void ContinueLoadingGame()
        {
            _gameLogicStateMachine.GoTo<GameLogicContinueGameInitState>();
        }

        public void StartNewGame()
        {
            _gameLogicStateMachine.GoTo<GameLogicStartNewGameInitState>();
        }

        public void LoadNewScene(string sceneName)
        {
            // The state switches before the load starts, so leaving the local level state runs its
            // Exit before the new scene begins loading.
            _gameLogicStateMachine.GoTo<GameLogicWaitForLoadingSceneState>();
            _gameScenesManager.LoadLevelOnAsync(sceneName);
        }

        public void PrepareToLeaveScene()
        {
            _gameLogicStateMachine.GoTo<EmptyGameState>();
        }

        private void SetInstance()
        {
            Instance = this;
        }

        private void InitializeGameLogicStateMachine()
        {
            _gameLogicStateMachine = new MainGameLogicStateMachine(this);
        }

        private GameObject InitializeGameScenesManager()
        {
            // Created under this object's transform, so it carries the scene manager and world
            // controller as children of the manager.
            GameObject gameLogicObject = AssetResourcesManager.CreateEmptyGameObject("MainGameLogicScripts", transform);

            _gameScenesManager = gameLogicObject.AddComponent<GameScenesManager>();
            _gameScenesManager.Initialize();
            _gameScenesManager.OnSceneLoadComplete += OnSceneLoadComplete;

            return gameLogicObject;
        }

        private void InitializeGUIControllersManager(GameObject gameLogicObject)
        {
            GlobalWorldController = gameLogicObject.AddComponent<GlobalWorldController>();
            GlobalWorldController.Initialize();
        }

        private void ShowBaseLoader()
        {
            DisplayManager.Instance.ShowLoader(true);
        }

        private void OnSceneLoadComplete(GameSceneData gameSceneData)
        {
            // Scenes of any other type leave the machine in the waiting state.
            if (gameSceneData.SceneType == GameSceneType.GameLevel)
            {
                _gameLogicStateMachine.GoTo<GameLogicRestoreLevelFromSaveState>();
            }
        }

        private void StartWaitCurrentProcess()
        {
            _waitCoroutine = StartCoroutine(WaitLoadingCoroutine());
        }

        private IEnumerator WaitLoadingCoroutine()
        {
            yield return new WaitForSeconds(3f);
            // Cleared before continuing, so a later StopLoading call returns false instead of
            // stopping a finished coroutine.
            _waitCoroutine = null;

            ContinueLoadingGame();
        }

        private void InitializePlayGames()
        {
            // The check runs asynchronously. Analytics collection is switched on only when it
            // reports Available, and the login below does not wait for it.
            Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
                if (task.Result == Firebase.DependencyStatus.Available) {
                    FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                }
            });
            GoogleGame.Instance().login(true, false);
        }
    }
}
