using UnityEngine;

namespace CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers
{
    /// <summary>
    /// The player's settings. No setting of the game acts on a level yet, so applying them there
    /// only reports it.
    /// </summary>
    public class SettingsManager
    {
        public void ApplySettingsInGameLevel()
        {
            Debug.Log("Settings applied in game level");
        }
    }
}
