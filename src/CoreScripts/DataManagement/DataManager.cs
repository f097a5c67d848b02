/*
 * Sets up the game's data in order: resources (reference texts and settings), then the item pool,
 * then the testing data. Only the two managers are kept in properties; the pool object itself is
 * not held here.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.GameTesting;
using CoreScripts.DataManagement.ResourcesManagement;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;

namespace CoreScripts.DataManagement
{
    public class DataManager
    {
        public ResourcesManager ResourcesManager { get; private set; }

        public GameTestingDataManager GameTestingDataManager { get; private set; }

        public void Initialize()
        {
            ResourcesManager = new ResourcesManager();
            ResourcesManager.Initialize();
            new ItemBasePool().Initialize();
            GameTestingDataManager = new GameTestingDataManager();
        }
    }
}
