using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities;
using GameLogicScripts.GlobalWorldManagement.LevelManagement;
using GameLogicScripts.GlobalWorldManagement.LocationManagement;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement
{
    /// <summary>
    /// The game world across scenes: its locations, where the player is, and the level of the
    /// location that is loaded.
    /// </summary>
    public class GlobalWorldController : MonoBehaviour
    {
        public static GlobalWorldController Instance { get; private set; }

        public GameLocationManager GameLocationManager { get; private set; }

        public EntityManager EntityManager { get; private set; }

        public LevelManager LevelManager
        {
            get { return LevelManager.Instance; }
        }

        public void Initialize()
        {
            Instance = this;
            GameLocationManager = new GameLocationManager();
            GameLocationManager.Initialize(new JSONObject(ReferencesManager.Instance.GetReference(ReferencesNames.GameLocations)));
            EntityManager = new EntityManager();
            EntityManager.Initialize(this);
        }

        /// <summary>
        /// Loads the scene of the location the player is in.
        /// </summary>
        public void LoadWorldState()
        {
            MainGameLogicManager.Instance.LoadNewScene(GetCurrentPlayerLocation().SceneName);
        }

        public GameLocation GetCurrentPlayerLocation()
        {
            return GameLocationManager.CurrentLocation;
        }

        /// <summary>
        /// Autosave runs while the player is in a level.
        /// </summary>
        public void OnLocalLevelLoaded()
        {
            LevelManager.OnLocationLoad();
            EventBus.Instance.Publish(Topic.SaveGame, new BaseEventBusMessage(Topic.SaveGame, "EnableAutoSave"));
            Debug.Log("Level of location '" + GetCurrentPlayerLocation().Name + "' loaded");
        }

        /// <summary>
        /// Autosave stops and the game is saved before the level's content goes.
        /// </summary>
        public void OnLocalLevelUnload()
        {
            EventBus.Instance.Publish(Topic.SaveGame, new BaseEventBusMessage(Topic.SaveGame, "DisableAutoSave"));
            EventBus.Instance.Publish(Topic.SaveGame, new BaseEventBusMessage(Topic.SaveGame, "SaveGameSync"));
            LevelManager.OnLocationUnload();
            Debug.Log("Level of location '" + GetCurrentPlayerLocation().Name + "' unloaded");
        }

        public void ManualUpdate(float deltaTime)
        {
            EntityManager.ManualUpdate(deltaTime);
            LevelManager.ManualUpdate(deltaTime);
        }
    }
}
