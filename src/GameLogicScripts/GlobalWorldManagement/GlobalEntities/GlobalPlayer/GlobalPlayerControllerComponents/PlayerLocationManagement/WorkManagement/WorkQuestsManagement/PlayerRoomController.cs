using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement.WorkQuestsManagement
{
    /// <summary>
    /// The player view's room part: it is initialized and updated with the view and holds nothing.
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
