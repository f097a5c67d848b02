/*
 * Binds the hand-tool holder to the mop with no precondition on use: any "StartUse" in idle moves
 * to the action state, whose Enter and Exit toggle the mop's interaction through SetInteractState.
 */
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    /// <summary>
    /// Holds the mop: holding use cleans a dirty spot.
    /// </summary>
    public class MopItemController : HandToolItemController<MopToolController>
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
