using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.InteriorPlacerItems;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    /// <summary>
    /// Places interior items into the free placer slots of their type, which can be aimed at only
    /// while such an item is held. The template does not turn.
    /// </summary>
    public class InteriorPlacerItemController : TemplateItemController<InteriorPlacerItemTemplateController>
    {
        protected override void OnActivate()
        {
            base.OnActivate();
            EventBus.Instance.Publish(Topic.InteriorPlacerUpdateEvents, new BaseEventBusMessage(Topic.InteriorPlacerUpdateEvents,
                "selected_placer_mode", SelectedItem.Item.PlacerProperties.PlacerType));
        }

        protected override void OnDeactivate()
        {
            EventBus.Instance.Publish(Topic.InteriorPlacerUpdateEvents, new BaseEventBusMessage(Topic.InteriorPlacerUpdateEvents,
                "deselected_placer_mode"));
            base.OnDeactivate();
        }

        protected override void Place()
        {
            Template.PlaceInteriorItem();
        }
    }
}
