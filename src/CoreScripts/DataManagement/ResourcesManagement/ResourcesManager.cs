/*
 * Creates the reference and settings holders for the data side.
 */
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;

namespace CoreScripts.DataManagement.ResourcesManagement
{
    /// <summary>
    /// The game's data side: references (JSON texts) and settings.
    /// </summary>
    public class ResourcesManager
    {
        public ReferencesManager ReferencesManager { get; private set; }
        public SettingsManager SettingsManager { get; private set; }

        public void Initialize()
        {
            ReferencesManager = new ReferencesManager();
            // Initialize loads every reference text and sets ReferencesManager.Instance, so code
            // after this can read references either way.
            ReferencesManager.Initialize();
            SettingsManager = new SettingsManager();
        }
    }
}
