/*
 * Binds the generic template holder to ceiling templates: "StartUse" and both rotate events
 * received by the shared idle state end up as calls on the pooled CeilingItemTemplateController.
 */
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.CeilingItems;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    /// <summary>
    /// Places ceiling items on the ceiling in view.
    /// </summary>
    public class CeilingItemController : TemplateItemController<CeilingItemTemplateController>
    {
        protected override void Place()
        {
            Template.PlaceCeilingItem();
        }

        protected override void RotateClampedToMainCardinals(bool clockwise)
        {
            Template.RotateClampedToMainCardinals(clockwise);
        }

        /// <summary>
        /// Receives the float carried as data by a "RotateTemplateByAngle" event, passed on without
        /// change.
        /// </summary>
        protected override void Rotate(float angle)
        {
            Template.Rotate(angle);
        }
    }
}
