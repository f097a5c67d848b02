/*
 * Carries a furniture piece's controller onto the furniture topic of the event bus. The base
 * message gets the update type's name, such as "Moved", and the controller. Subscribers can match
 * that name, or read the typed UpdateType and controller.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.FurnitureItems;

namespace GameLogicScripts.GameDataManagement.EventBusMessages
{
    /// <summary>
    /// A furniture piece placed, moved or removed, on the furniture topic.
    /// </summary>
    public class FurnitureUpdateMessage : BaseEventBusMessage
    {
        public FurnitureItemPlacedController FurnitureController { get; private set; }
        public FurnitureUpdateType UpdateType { get; private set; }

        public FurnitureUpdateMessage(FurnitureItemPlacedController furnitureController, FurnitureUpdateType updateType)
            : base(Topic.FurnitureUpdateEvents, updateType.ToString(), furnitureController)
        {
            FurnitureController = furnitureController;
            UpdateType = updateType;
        }
    }
}
