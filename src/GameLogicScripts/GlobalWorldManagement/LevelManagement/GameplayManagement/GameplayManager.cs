using CoreScripts;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement
{
    /// <summary>
    /// Runs the managers of the loaded level: created by LevelManager on each location load,
    /// updated every frame while there, torn down on unload.
    /// </summary>
    public class GameplayManager
    {
        /// <summary>
        /// The player's view in this level, following the world's player.
        /// </summary>
        public PlayerViewController Player { get; private set; }

        /// <summary>
        /// The test configuration's items are given once the player is in the level.
        /// </summary>
        public void Initialize()
        {
            Player = AssetResourcesManager.InstantiateFromReference("Player", null).GetComponent<PlayerViewController>();
            Player.Initialize(GlobalWorldController.Instance.EntityManager.PlayerController);

            GameManager.Instance.DataManager.GameTestingDataManager.EnableIfNeeded();
        }

        public void ManualUpdate(float deltaTime)
        {
        }

        public void ManualDestroy()
        {
            Player.ManualDestroy();
        }
    }
}
