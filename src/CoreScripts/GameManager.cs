using CoreScripts.DataManagement;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.DataManagement.SaveLoadManagement;
using CoreScripts.DisplayManagement;
using GameLogicScripts;
using GameLogicScripts.GlobalWorldManagement.LevelManagement;
using UnityEngine;

namespace CoreScripts
{
    /// <summary>
    /// The application root that the engine starts. It survives scene loads, creates the
    /// managers in dependency order (data, UI, saving, level, game flow) and passes each frame on
    /// to them.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        public static GameManager Instance { get; private set; }

        public DataManager DataManager { get; private set; }

        private DisplayManager _displayManager;
        private MainGameLogicManager _mainGameLogicManager;

        private void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            DataManager = new DataManager();
            DataManager.Initialize();

            // DisplayManager finds the UiScreenController that comes with the UI root.
            AssetResourcesManager.AddChildFromReference(gameObject, "UiRoot");
            _displayManager = CreateManager<DisplayManager>();
            _displayManager.Initialize();

            CreateManager<SaveLoadManager>().Initialize();
            new HardCurrency().Initialize();
            CreateManager<LevelManager>().Initialize();

            _mainGameLogicManager = CreateManager<MainGameLogicManager>();
            _mainGameLogicManager.Initialize();
        }

        private void Update()
        {
            _mainGameLogicManager.ManualUpdate(Time.deltaTime);
            _displayManager.ManualUpdate(Time.deltaTime);
        }

        private T CreateManager<T>() where T : MonoBehaviour
        {
            return AssetResourcesManager.CreateEmptyGameObject(typeof(T).Name, transform).AddComponent<T>();
        }
    }
}
