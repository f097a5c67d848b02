using CoreScripts;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.CeilingItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.FurnitureItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.InteriorPlacerItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.SurfacePlacingItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WallFurnitureItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.OutsideSpace;
using UnityEngine;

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
        /// The level's yard: its lawn and outside space.
        /// </summary>
        public EnvironmentManager EnvironmentManager { get; private set; }

        private FurnitureItemsManager _furnitureItemsManager;
        private WallFurnitureItemsManager _wallFurnitureItemsManager;
        private CeilingItemsManager _ceilingItemsManager;
        private SurfacePlacingItemsManager _surfacePlacingItemsManager;
        private InteriorPlacerItemsManager _interiorPlacerItemsManager;

        /// <summary>
        /// Once the player is in the level, the house is restored, or built from its template on
        /// the first visit. The item managers listen before that, so the furniture the rooms start
        /// with is theirs, and restore their own items after it, into its rooms. The yard comes
        /// last. Then the test configuration's items are given.
        /// </summary>
        public void Initialize()
        {
            Player = AssetResourcesManager.InstantiateFromReference("Player", null).GetComponent<PlayerViewController>();
            Player.Initialize(GlobalWorldController.Instance.EntityManager.PlayerController);

            HouseManager = AssetResourcesManager.CreateEmptyGameObject("HouseManager", null).AddComponent<HouseManager>();
            HouseManager.Initialize();
            _furnitureItemsManager = CreateManager<FurnitureItemsManager>();
            _furnitureItemsManager.Initialize();
            _wallFurnitureItemsManager = CreateManager<WallFurnitureItemsManager>();
            _wallFurnitureItemsManager.Initialize();
            _ceilingItemsManager = CreateManager<CeilingItemsManager>();
            _ceilingItemsManager.Initialize();
            _surfacePlacingItemsManager = CreateManager<SurfacePlacingItemsManager>();
            _surfacePlacingItemsManager.Initialize();
            _interiorPlacerItemsManager = CreateManager<InteriorPlacerItemsManager>();
            _interiorPlacerItemsManager.Initialize();
            EnvironmentManager = new EnvironmentManager();
            EnvironmentManager.Initialize();

            HouseManager.RestoreFromSaveData();
            _furnitureItemsManager.RestoreFromSaveData();
            _wallFurnitureItemsManager.RestoreFromSaveData();
            _ceilingItemsManager.RestoreFromSaveData();
            _surfacePlacingItemsManager.RestoreFromSaveData();
            _interiorPlacerItemsManager.RestoreFromSaveData();
            EnvironmentManager.RestoreFromSaveData();

            GameManager.Instance.DataManager.GameTestingDataManager.EnableIfNeeded();
        }

        public void ManualUpdate(float deltaTime)
        {
            EnvironmentManager.ManualUpdate(deltaTime);
        }

        public void ManualDestroy()
        {
            _furnitureItemsManager.ManualDestroy();
            _wallFurnitureItemsManager.ManualDestroy();
            _ceilingItemsManager.ManualDestroy();
            _surfacePlacingItemsManager.ManualDestroy();
            _interiorPlacerItemsManager.ManualDestroy();
            EnvironmentManager.ManualDestroy();
            HouseManager.ManualDestroy();
            Player.ManualDestroy();
        }

        private static TManager CreateManager<TManager>() where TManager : Component
        {
            return AssetResourcesManager.CreateEmptyGameObject(typeof(TManager).Name, null).AddComponent<TManager>();
        }
    }
}
