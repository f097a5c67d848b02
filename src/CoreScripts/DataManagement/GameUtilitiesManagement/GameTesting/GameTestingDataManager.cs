/*
 * Reads a test configuration from the TestConfiguration resource reference when the object is
 * built, and on request adds the configured items to the player's inventory. The constructor needs
 * GameManager.Instance to exist. LoadConfig parses the reference as JSON, reads two flags and,
 * only when testing is enabled, an item-to-amount map. EnableIfNeeded then walks that map,
 * building each item through ItemHolderFactory.
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.GameTesting
{
    public class GameTestingDataManager
    {
        private GameManager _gameManager;
        
        public bool Enabled { get; private set; }
        public bool BenchmarkMode { get; private set; }
        public Dictionary<string, int> ItemsToAdd { get; private set; }

        public GameTestingDataManager()
        {
            _gameManager = GameManager.Instance;

            LoadConfig();
        }

        /// <summary>
        /// Without the TestConfiguration reference both flags stay false and ItemsToAdd stays null,
        /// so EnableIfNeeded does nothing.
        /// </summary>
        private void LoadConfig()
        {
            var resourcesManager = _gameManager.DataManager.ResourcesManager.ReferencesManager;
            
            if (!resourcesManager.References.ContainsKey("TestConfiguration"))
            {
                return;
            }

            var config = resourcesManager.References["TestConfiguration"];

            var json = new JSONObject(config);
            
            Enabled = json.GetField("enable_test_configuration").b;
            BenchmarkMode = json.GetField("benchmark_mode").b;

            // ItemsToAdd is filled only here, which is why EnableIfNeeded reads it only behind the
            // same Enabled check.
            if (Enabled)
            {
                ItemsToAdd = MyJsonHelper.ConvertToDictStringInt(json["items_to_add"]);
            }
        }

        public void EnableIfNeeded()
        {
            if (Enabled)
            {
                foreach (var item in ItemsToAdd)
                { 
                    GameLogicScripts.GlobalWorldManagement.LevelManagement.LevelManager.Instance
                        .GameplayManager.Player.GlobalPlayer.InventoryController.PlayerInventory
                        .AddItem(GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement.ItemHolderFactory.Instance.GetItem(item.Key, item.Value));
                }
            }
        }
    }
}
