using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents
{
    /// <summary>
    /// The player view's movement part: it keeps the lock state the view sets and moves nothing.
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
