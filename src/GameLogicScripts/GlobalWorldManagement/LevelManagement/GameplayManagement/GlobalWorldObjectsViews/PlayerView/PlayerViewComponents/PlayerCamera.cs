using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents
{
    /// <summary>
    /// Marks the camera the player looks through.
    /// </summary>
    public class PlayerCamera : MonoBehaviour
    {
        public Camera GetCamera()
        {
            return GetComponent<Camera>();
        }
    }
}
