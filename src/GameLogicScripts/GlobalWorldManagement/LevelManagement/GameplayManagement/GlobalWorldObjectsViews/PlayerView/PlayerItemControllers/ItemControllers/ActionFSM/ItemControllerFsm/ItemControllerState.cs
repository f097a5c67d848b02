namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers.ActionFSM.ItemControllerFsm
{
    /// <summary>
    /// One state of an item controller: entered and left by its machine, updated each frame while
    /// current, and handed the player events.
    /// </summary>
    public class ItemControllerState
    {
        private readonly ItemControllerStateMachine _fsm;

        public ItemControllerState(ItemControllerStateMachine fsm)
        {
            _fsm = fsm;
        }

        public virtual void Enter()
        {
        }

        public virtual void Exit()
        {
        }

        public virtual void Update(float delta)
        {
        }

        public virtual void ReceiveNewEvent(string name, object data = null)
        {
        }

        protected void GoTo(ItemControllerState state)
        {
            _fsm.GoTo(state);
        }
    }
}
