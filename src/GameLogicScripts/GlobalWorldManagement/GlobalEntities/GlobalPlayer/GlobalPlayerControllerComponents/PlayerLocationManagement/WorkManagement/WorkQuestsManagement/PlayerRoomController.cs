using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement.WorkQuestsManagement
{
    /// <summary>
    /// Follows which room of the house the player view is in.
    /// </summary>
    public class PlayerRoomController
    {
        private PlayerViewController _playerViewController;

        public void Initialize(PlayerViewController playerViewController)
        {
            _playerViewController = playerViewController;
        }

        public void ManualUpdate(float deltaTime)
        {
        }
    }
}
