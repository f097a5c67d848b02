using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement.WorkQuestsManagement;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement
{
    /// <summary>
    /// The work quests of the game, from the "WorkQuests" reference keyed by id, and the player's
    /// quest; none while he has no work.
    /// </summary>
    public class PlayerQuestManager
    {
        public static Dictionary<string, WorkQuestModels.WorkQuestTemplate> QuestTemplates { get; private set; }

        public WorkQuestModels.WorkQuest CurrentQuest { get; set; }

        public void Initialize(JSONObject json)
        {
            QuestTemplates = new Dictionary<string, WorkQuestModels.WorkQuestTemplate>();
            foreach (var quest in MyJsonHelper.ConvertToDictStringObject(json))
            {
                QuestTemplates.Add(quest.Key, new WorkQuestModels.WorkQuestTemplate(quest.Value));
            }
        }
    }
}
