/*
 * Gives hand tools a three-state cycle: Activate takes the in-hand prefab from the level pool, or
 * creates it under WeaponPlacer, and starts a 0.5 s equip state that then goes to idle. Player
 * events reach the current state; "StartUse" in idle moves to action when CanStartUse allows, and
 * "StopUse" returns to idle. The tool is updated only in idle and action, and SetInteractState
 * toggles it on entering and leaving action.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using GameLogicScripts.GameDataManagement.CommonGameUi.ConcreteUiEvents;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers.ActionFSM.ItemControllerFsm;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerUi.PlayerHUD;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    /// <summary>
    /// Holds a hand tool the way the vacuum cleaner is held: a half-second equip, then idle, and
    /// the action state while use is held, during which the tool interacts.
    /// </summary>
    public abstract class HandToolItemController<TTool> : BaseItemController, ISubscriber where TTool : ToolBaseController
    {
        /// <summary>
        /// Each state is built once in OnInitialize and reused on every activation, so per-use
        /// fields such as the equip timer are reset in Enter, not in a constructor.
        /// </summary>
        private ItemControllerState _enterState;
        private ItemControllerState _idleState;
        private ItemControllerState _actionState;

        protected TTool ToolController;

        /// <summary>
        /// Whether a press of use starts the action.
        /// </summary>
        protected abstract bool CanStartUse { get; }

        /// <summary>
        /// Called with true when the action state is entered and with false when it is left,
        /// including when Deactivate clears the state.
        /// </summary>
        protected abstract void SetInteractState(bool interactState);

        protected override void OnInitialize()
        {
            _enterState = new HandToolEnterState(this);
            _idleState = new HandToolIdleState(this);
            _actionState = new HandToolActionState(this);
        }

        protected override void OnActivate()
        {
            UiEventsBroadcaster.Instance.Publish(UiEventType.UiModeChange,
                new UiModeChangeMessage(nameof(PlayerControlsMode), PlayerControlsMode.MeleeItem));
            EventBus.Instance.Subscribe(Topic.PlayerEvents, this);

            // The pool is keyed by the in-hand prefab; the as-cast gives null both when nothing is
            // pooled and when the pooled object is not a TTool.
            ToolController = PoolController.Pop(SelectedItem.Item.PrefabsProperties.InHandPrefab) as TTool;
            if (ToolController == null)
            {
                ToolController = AssetResourcesManager.InstantiateFromReferenceTransformSaving(
                    SelectedItem.Item.PrefabsProperties.InHandPrefab, HandsController.WeaponPlacer).GetComponent<TTool>();
                // Initialize and OnObjectGetFromPull run only for a fresh instance, so a tool
                // taken back from the pool is not initialized again here.
                ToolController.Initialize();
                ToolController.OnObjectGetFromPull();
            }

            ToolController.SetSelectedItem(SelectedItem.Item);
            // Entering the equip state resets its 0.5 s timer, so each activation waits the full
            // equip time.
            ActionFsm.GoTo(_enterState);
        }

        protected override void OnDeactivate()
        {
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
            // Returned under the same prefab key it was popped with; Deactivate has already
            // cleared the state, so the action state's Exit has switched interaction off before
            // the tool leaves the hands.
            PoolController.Push(SelectedItem.Item.PrefabsProperties.InHandPrefab, ToolController, false);
            ToolController = null;
        }

        public override void ManualDestroy()
        {
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
        }

        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            if (baseMessage.MessageType == Topic.PlayerEvents)
            {
                // Only the event name is forwarded; any custom data on the message is dropped,
                // which is enough for "StartUse" and "StopUse".
                ActionFsm.CurrentState.ReceiveNewEvent(baseMessage.MessageName);
            }
        }

        private class HandToolEnterState : ItemControllerState
        {
            private readonly HandToolItemController<TTool> _itemController;
            private float _animationTime;

            public HandToolEnterState(HandToolItemController<TTool> itemController) : base(itemController.ActionFsm)
            {
                _itemController = itemController;
            }

            public override void Enter()
            {
                // Equip lasts half a second: at 60 frames per second, with delta about 0.0167, the
                // timer reaches zero after 30 updates. This state has no ReceiveNewEvent override,
                // so use presses during equip are ignored and the tool is not updated.
                _animationTime = 0.5f;
            }

            public override void Update(float delta)
            {
                _animationTime -= delta;
                if (_animationTime <= 0)
                {
                    GoTo(_itemController._idleState);
                }
            }
        }

        private class HandToolIdleState : ItemControllerState
        {
            private readonly HandToolItemController<TTool> _itemController;

            public HandToolIdleState(HandToolItemController<TTool> itemController) : base(itemController.ActionFsm)
            {
                _itemController = itemController;
            }

            public override void Enter()
            {
                _itemController.HandsController.SetAnimationTrigger("Idle");
            }

            public override void Update(float delta)
            {
                _itemController.ToolController.ManualUpdate(delta);
            }

            public override void Exit()
            {
                // Clearing the trigger keeps an unconsumed Idle from firing after the state has
                // changed.
                _itemController.HandsController.ResetAnimationTrigger("Idle");
            }

            public override void ReceiveNewEvent(string name, object data = null)
            {
                // CanStartUse is checked only at this press; if it later turns false, the action
                // goes on until "StopUse".
                if (name == "StartUse" && _itemController.CanStartUse)
                {
                    GoTo(_itemController._actionState);
                }
            }
        }

        private class HandToolActionState : ItemControllerState
        {
            private readonly HandToolItemController<TTool> _itemController;

            public HandToolActionState(HandToolItemController<TTool> itemController) : base(itemController.ActionFsm)
            {
                _itemController = itemController;
            }

            public override void Enter()
            {
                _itemController.HandsController.SetAnimationTrigger("Action");
                _itemController.SetInteractState(true);
            }

            public override void Exit()
            {
                _itemController.HandsController.ResetAnimationTrigger("Action");
                _itemController.SetInteractState(false);
            }

            public override void Update(float delta)
            {
                _itemController.ToolController.ManualUpdate(delta);
            }

            public override void ReceiveNewEvent(string name, object data = null)
            {
                if (name == "StopUse")
                {
                    GoTo(_itemController._idleState);
                }
            }
        }
    }
}
