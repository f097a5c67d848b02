using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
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

        /// <summary>
        /// A quest as the data gives it: its rooms (each a room template), the items its tasks ask
        /// for and the reward for doing all of them.
        /// </summary>
        public class WorkQuestTemplate
        {
            public int FullRewardPrice;
            public List<WorkQuestRoomTemplate> RoomTemplates = new List<WorkQuestRoomTemplate>();
            public List<WorkQuestTask> Tasks = new List<WorkQuestTask>();

            public WorkQuestTemplate(JSONObject json)
            {
                FullRewardPrice = json.GetIntField("full_reward_price");
                foreach (JSONObject room in json["rooms"].list)
                {
                    RoomTemplates.Add(new WorkQuestRoomTemplate { RoomId = room.GetStringField("room_id"), RoomTemplate = new RoomTemplate(room) });
                }
                foreach (JSONObject task in json["tasks"].list)
                {
                    Tasks.Add(new WorkQuestTask { Item = ItemBasePool.Instance.GetItem(task.GetStringField("item")) });
                }
            }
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
