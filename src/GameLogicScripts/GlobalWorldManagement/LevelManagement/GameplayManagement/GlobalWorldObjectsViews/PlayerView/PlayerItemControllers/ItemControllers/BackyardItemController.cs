/*
 * Binds the generic template holder to backyard templates: the placement and turn events that the
 * TemplateItemController idle state routes here go unchanged to the pooled template, which does
 * the placing and turning.
 */
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.BackyardItems;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    /// <summary>
    /// Places backyard items in the yard's placement zone.
    /// </summary>
    public class BackyardItemController : TemplateItemController<BackyardItemTemplateController>
    {
        protected override void Place()
        {
            Template.PlaceBackyardItem();
        }

        /// <summary>
        /// Receives the bool carried as data by a "RotateTemplate" event.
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
