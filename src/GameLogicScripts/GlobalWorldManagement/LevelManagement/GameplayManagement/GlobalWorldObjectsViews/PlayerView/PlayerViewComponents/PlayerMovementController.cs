using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents
{
    /// <summary>
    /// Moves the player view; LockState MovementLock holds it in place.
    /// </summary>
    public class PlayerMovementController : MonoBehaviour
    {
        public PlayerLockState LockState { get; set; }

        public void Initialize()
        {
            LockState = PlayerLockState.None;
        }

        public void ManualUpdate(float deltaTime)
        {
        }
    }
}
