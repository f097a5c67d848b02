/*
 * Holds the level's object pool and gameplay manager, creating both afresh on each location load
 * and tearing them down on unload. The _onLocation flag gates per-frame updates, so ManualUpdate
 * does nothing before the first load or after an unload. The same flag makes a second unload a
 * no-op.
 */
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.ObjectPooling;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement
    {
    public class LevelManager : MonoBehaviour
        {
        public ObjectPoolController ObjectPoolController { get; private set; }
        public GameplayManager GameplayManager { get; private set; }
        public static LevelManager Instance { get; private set; }  
        
        private bool _onLocation;
        
        public void Initialize()
            {
            // The static Instance is set only here, so it stays null until Initialize runs.
            Instance = this;
            }
        
        public void ManualUpdate(float deltaTime)
            {
            if (!_onLocation)
                return;
            
            GameplayManager.ManualUpdate(deltaTime);
            }

        public void OnLocationLoad()
            {
            // Each load gets a new pool; OnLocationUnload cleared the previous one.
            ObjectPoolController = new ObjectPoolController();
            
            GameplayManager = new GameplayManager();
            GameplayManager.Initialize();
            
            _onLocation = true;
            }
        
        public void OnLocationUnload()
            {
            if (!_onLocation)
                return;
            
            ObjectPoolController.ClearAll();

            GameplayManager.ManualDestroy();

            _onLocation = false;
            }

        public bool IsOnLocation()
            {
            return _onLocation;
            }
        }
}
