/*
 * Binds the generic template holder to furniture templates. Each override forwards one event from
 * the shared idle state to the pooled FurnitureItemTemplateController.
 */
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.FurnitureItems;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    /// <summary>
    /// Places furniture on the floor in view.
    /// </summary>
    public class FurnitureItemController : TemplateItemController<FurnitureItemTemplateController>
    {
        protected override void Place()
        {
            Template.PlaceFurnitureItem();
        }

        /// <summary>
        /// Receives the bool carried as data by a "RotateTemplate" event, passed on as clockwise.
        /// </summary>
        protected override void RotateClampedToMainCardinals(bool clockwise)
        {
            Template.RotateClampedToMainCardinals(clockwise);
        }

        protected override void Rotate(float angle)
        {
            Template.Rotate(angle);
        }
    }
}
