/*
 * Event bus message announcing the game time state: the current month data, the day state and the
 * game day number, tagged with the GameTimeStateUpdate topic.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using GameLogicScripts.GlobalWorldManagement.GlobalAmbienceManagement.DateTimeManagement;

namespace GameLogicScripts.GameDataManagement.EventBusMessages
{
    public class GameTimeStateUpdateMessage : BaseEventBusMessage
    {
        public MonthData CurrentMonthData { get; private set;}
        public GameTimeController.DayState CurrentDayState { get; private set; }
        public int CurrentGameDay;


        public GameTimeStateUpdateMessage(MonthData monthData, GameTimeController.DayState dateState,
            int currentGameDay) : base()
        {
            // MessageType is set here rather than passed in, because the base constructor is
            // called without arguments.
            MessageType = Topic.GameTimeStateUpdate;
            CurrentMonthData = monthData;
            CurrentDayState = dateState;
            CurrentGameDay = currentGameDay;
        }
    }
}
