using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    /// <summary>
    /// Holds the empty hands: holding use takes garbage or starts moving a placed item.
    /// </summary>
    public class EmptyHandsItemController : HandToolItemController<EmptyHandsToolController>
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
