using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers.ActionFSM.ItemControllerFsm;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.ObjectPooling;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    /// <summary>
    /// Drives one kind of hand item while it is selected: it takes the tool or template from the
    /// level's pool into the hands on Activate, runs its states each frame and gives the object
    /// back on Deactivate.
    /// </summary>
    public abstract class BaseItemController
    {
        public ItemControllerStateMachine ActionFsm { get; private set; }

        public HandsController HandsController { get; private set; }

        public ItemHolder SelectedItem { get; private set; }

        protected ObjectPoolController PoolController
        {
            get { return LevelManager.Instance.ObjectPoolController; }
        }

        public void Initialize(HandsController handsController)
        {
            HandsController = handsController;
            ActionFsm = new ItemControllerStateMachine();
            OnInitialize();
        }

        public void Activate(ItemHolder selectedItem)
        {
            SelectedItem = selectedItem;
            OnActivate();
        }

        /// <summary>
        /// The current state is left first, while the tool is still in hand, since leaving the
        /// action state stops the tool.
        /// </summary>
        public void Deactivate()
        {
            ActionFsm.GoTo(null);
            OnDeactivate();
        }

        public void ManualUpdate(float deltaTime)
        {
            ActionFsm.CurrentState?.Update(deltaTime);
        }

        public virtual void ManualDestroy()
        {
        }

        public virtual void OnAnimationEvent(string data)
        {
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate()
        {
        }
    }
}
