using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement.WorkQuestsManagement;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement
{
    /// <summary>
    /// The player's work quest; none while he has no work.
    /// </summary>
    public class PlayerQuestManager
    {
        public WorkQuestModels.WorkQuest CurrentQuest { get; private set; }
    }
}
