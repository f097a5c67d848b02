/*
 * Carries a ceiling item's controller onto the ceiling item topic of the event bus. The base
 * message gets the update type's name, such as "Placed", and the controller. Subscribers can match
 * that name, or read the typed UpdateType and controller.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.CeilingItems;

namespace GameLogicScripts.GameDataManagement.EventBusMessages
{
    /// <summary>
    /// A ceiling item placed, moved or removed, on the ceiling items topic.
    /// </summary>
    public class CeilingItemUpdateMessage : BaseEventBusMessage
    {
        public CeilingItemPlacedController CeilingItemPlacedController { get; private set; }
        public CeilingItemUpdateType UpdateType { get; private set; }

        public CeilingItemUpdateMessage(CeilingItemPlacedController ceilingItemPlacedController, CeilingItemUpdateType updateType)
            : base(Topic.CeilingItemUpdateEvents, updateType.ToString(), ceilingItemPlacedController)
        {
            CeilingItemPlacedController = ceilingItemPlacedController;
            UpdateType = updateType;
        }
    }
}
