using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents
{
    /// <summary>
    /// The player's hands and what they hold.
    /// </summary>
    public class PlayerEquipmentViewController : MonoBehaviour
    {
        public void Initialize()
        {
        }

        public void ManualUpdate(float deltaTime)
        {
        }

        public void ManualDestroy()
        {
        }
    }
}
