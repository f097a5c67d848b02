using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement.WorkQuestsManagement
{
    /// <summary>
    /// Follows which room of the house the player view is in.
    /// </summary>
    public class PlayerRoomController
    {
        public void Initialize(PlayerViewController playerViewController)
        {
        }

        public void ManualUpdate(float deltaTime)
        {
        }
    }
}
