namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers.ActionFSM.ItemControllerFsm
{
    /// <summary>
    /// The state machine of an item controller: the current state is left before the next is
    /// entered.
    /// </summary>
    public class ItemControllerStateMachine
    {
        public ItemControllerState CurrentState { get; private set; }

        public void GoTo(ItemControllerState state)
        {
            CurrentState?.Exit();
            CurrentState = state;
            CurrentState?.Enter();
        }
    }
}
