using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    /// <summary>
    /// Holds the paint roller: holding use fills it from a paint bucket or paints a surface, the
    /// roller blending from its look now to its look after this charge.
    /// </summary>
    public class PaintRollerItemController : HandToolItemController<PaintRollerToolController>
    {
        protected override bool CanStartUse
        {
            get { return ToolController.CanInteract; }
        }

        protected override void SetInteractState(bool interactState)
        {
            if (interactState)
            {
                ToolController.RecalcPaintRollerTargetScaleAndColor();
            }

            ToolController.SetInteractState(interactState);
        }
    }
}
