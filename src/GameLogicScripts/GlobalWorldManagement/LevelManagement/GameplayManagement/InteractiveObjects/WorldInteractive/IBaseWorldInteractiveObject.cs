using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive
{
    /// <summary>
    /// Something in the world a tool works on over time: StartInteract, then Interact each frame
    /// until the progress it returns reaches 1, then FinishInteract, or CancelInteract to stop.
    /// </summary>
    public interface IBaseWorldInteractiveObject
    {
        /// <summary>
        /// The interaction bits (ItemBase.Type) this object accepts now.
        /// </summary>
        int InteractiveType { get; }

        string GetHint(int interactionType);

        void StartInteract(float coefficient = 1f, int interactionType = 0, ItemBase data = null);

        void FinishInteract();

        void CancelInteract();

        float Interact(float deltaTime);
    }
}
