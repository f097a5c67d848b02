using System.Collections.Generic;
using GameLogicScripts.GameDataManagement.TemplateSystem;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement.WorkQuestsManagement
{
    /// <summary>
    /// A work quest: the state the rooms of the work place are found in.
    /// </summary>
    public class WorkQuestModels
    {
        public class WorkQuestRoomTemplate
        {
            public string RoomId;
            public RoomTemplate RoomTemplate;
        }

        public class WorkQuestTemplate
        {
            public List<WorkQuestRoomTemplate> RoomTemplates = new List<WorkQuestRoomTemplate>();
        }

        public class WorkQuest
        {
            public WorkQuestTemplate QuestTemplate;
        }
    }
}
