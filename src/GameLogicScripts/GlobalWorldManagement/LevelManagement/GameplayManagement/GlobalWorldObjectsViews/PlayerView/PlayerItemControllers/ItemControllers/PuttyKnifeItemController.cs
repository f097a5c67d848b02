using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    /// <summary>
    /// Holds the putty knife: holding use fills it from a putty bucket or putties a wall or a hole.
    /// </summary>
    public class PuttyKnifeItemController : HandToolItemController<PuttyKnifeToolController>
    {
        protected override bool CanStartUse
        {
            get { return ToolController.CanInteract; }
        }

        protected override void SetInteractState(bool interactState)
        {
            ToolController.SetInteractState(interactState);
        }
    }
}
