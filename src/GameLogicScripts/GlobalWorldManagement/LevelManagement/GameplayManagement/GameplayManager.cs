using CoreScripts;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;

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
        /// The rooms of the level's house.
        /// </summary>
        public HouseManager HouseManager { get; private set; }

        /// <summary>
        /// The house is restored, or built from its template on the first visit, once the player
        /// is in the level; then the test configuration's items are given.
        /// </summary>
        public void Initialize()
        {
            Player = AssetResourcesManager.InstantiateFromReference("Player", null).GetComponent<PlayerViewController>();
            Player.Initialize(GlobalWorldController.Instance.EntityManager.PlayerController);

            HouseManager = AssetResourcesManager.CreateEmptyGameObject("HouseManager", null).AddComponent<HouseManager>();
            HouseManager.Initialize();
            HouseManager.RestoreFromSaveData();

            GameManager.Instance.DataManager.GameTestingDataManager.EnableIfNeeded();
        }

        public void ManualUpdate(float deltaTime)
        {
        }

        public void ManualDestroy()
        {
            HouseManager.ManualDestroy();
            Player.ManualDestroy();
        }
    }
}
