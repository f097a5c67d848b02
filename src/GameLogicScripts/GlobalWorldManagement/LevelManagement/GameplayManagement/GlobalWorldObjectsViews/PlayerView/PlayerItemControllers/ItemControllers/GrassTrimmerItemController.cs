/*
 * Binds the hand-tool holder to the grass trimmer. CanStartUse is always true, so every "StartUse"
 * in idle enters the action state, and entering or leaving that state switches the trimmer's
 * interaction on or off.
 */
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    /// <summary>
    /// Holds the grass trimmer: holding use trims the overgrown grass in view.
    /// </summary>
    public class GrassTrimmerItemController : HandToolItemController<GrassTrimmerToolController>
    {
        protected override bool CanStartUse
        {
            get { return true; }
        }

        protected override void SetInteractState(bool interactState)
        {
            ToolController.SetInteractState(interactState);
        }
    }
}
