/*
 * Carries a wall furniture piece's controller onto the wall furniture topic of the event bus. The
 * base message gets the update type's name, such as "Removed", and the controller. Subscribers can
 * match that name, or read the typed UpdateType and controller.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WallFurnitureItems;

namespace GameLogicScripts.GameDataManagement.EventBusMessages
{
    /// <summary>
    /// A wall furniture piece placed, moved or removed, on the wall furniture topic.
    /// </summary>
    public class WallFurnitureUpdateMessage : BaseEventBusMessage
    {
        public WallFurnitureItemPlacedController WallFurnitureController { get; private set; }
        public WallFurnitureUpdateType UpdateType { get; private set; }

        public WallFurnitureUpdateMessage(WallFurnitureItemPlacedController wallFurnitureController, WallFurnitureUpdateType updateType)
            : base(Topic.WallFurnitureUpdateEvents, updateType.ToString(), wallFurnitureController)
        {
            WallFurnitureController = wallFurnitureController;
            UpdateType = updateType;
        }
    }
}
