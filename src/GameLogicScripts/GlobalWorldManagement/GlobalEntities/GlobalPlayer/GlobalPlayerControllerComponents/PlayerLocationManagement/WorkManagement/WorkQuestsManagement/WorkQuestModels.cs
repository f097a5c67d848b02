using System.Collections.Generic;
using GameLogicScripts.GameDataManagement.TemplateSystem;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.WorkManagement.WorkQuestsManagement
{
    /// <summary>
    /// A work quest: the state the rooms of the work place are found in, and the items its tasks
    /// ask for.
    /// </summary>
    public class WorkQuestModels
    {
        public class WorkQuestRoomTemplate
        {
            public string RoomId;
            public RoomTemplate RoomTemplate;
        }

        public class WorkQuestTask
        {
            public ItemBase Item;
        }

        public class WorkQuestTemplate
        {
            public List<WorkQuestRoomTemplate> RoomTemplates = new List<WorkQuestRoomTemplate>();
            public List<WorkQuestTask> Tasks = new List<WorkQuestTask>();
        }

        public class WorkQuest
        {
            public WorkQuestTemplate QuestTemplate;

            /// <summary>
            /// Whether a task of this quest asks for the item; such items are placed for free.
            /// </summary>
            public bool IsItemForAnyTask(ItemBase item)
            {
                return QuestTemplate.Tasks.Exists(task => task.Item == item);
            }
        }
    }
}
