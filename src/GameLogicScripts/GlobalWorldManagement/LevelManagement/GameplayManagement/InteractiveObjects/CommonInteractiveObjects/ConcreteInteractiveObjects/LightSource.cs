/*
 * A light source that starts switched off and flips its Light on or off each time Use is called.
 */
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.CommonInteractiveObjects.ConcreteInteractiveObjects
{
    /// <summary>
    /// Class that represents light source in game
    /// </summary>
    public class LightSource : MonoBehaviour, ICommonInteractiveObject
    {
        [SerializeField] private Light _light;

        private void Start()
        {
            // Without an assigned Light, the error is logged and the component disables itself, so
            // the switch-off below is skipped.
            if (_light == null)
            {
                Debug.LogError("Can't find Light on " + gameObject.name);
                enabled = false;
                return;
            }

            _light.enabled = false;
        }
        
        public void Use()
        {
            _light.enabled = !_light.enabled;
        }
    }
}
