/*
 * Whether the player view's movement is locked.
 */
namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerViewComponents
{
    public enum PlayerLockState
    {
        None,
        MovementLock
    }
}
