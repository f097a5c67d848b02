/*
 * Carries a surface item's controller onto the surface placing topic of the event bus. The base
 * message gets the update type's name, such as "Updated", and the controller. Subscribers can
 * match that name, or read the typed UpdateType and controller. Unlike the furniture messages,
 * this one has four cases.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.SurfacePlacingItems;

namespace GameLogicScripts.GameDataManagement.EventBusMessages
{
    /// <summary>
    /// A surface item placed, moved, changed or removed, on the surface placing topic.
    /// </summary>
    public class SurfacePlacingUpdateMessage : BaseEventBusMessage
    {
        public SurfacePlacingItemPlacedController SurfacePlacingItemPlacedController { get; private set; }
        public SurfacePlacingeUpdateType UpdateType { get; private set; }

        public SurfacePlacingUpdateMessage(SurfacePlacingItemPlacedController surfacePlacingItemPlacedController, SurfacePlacingeUpdateType updateType)
            : base(Topic.SurfacePlacingUpdateEvents, updateType.ToString(), surfacePlacingItemPlacedController)
        {
            SurfacePlacingItemPlacedController = surfacePlacingItemPlacedController;
            UpdateType = updateType;
        }
    }
}
