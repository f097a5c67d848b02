using CoreScripts.DataManagement.ResourcesManagement;

namespace CoreScripts.DataManagement
{
    public class DataManager
    {
        public ResourcesManager ResourcesManager { get; private set; }

        public void Initialize()
        {
            ResourcesManager = new ResourcesManager();
            ResourcesManager.Initialize();
        }
    }
}
