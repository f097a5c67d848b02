/*
 * Drives a vacuum cleaner held in the player's hands through a three-state machine: a half-second
 * entry delay, idle, and action. Activation first publishes the melee controls mode to the UI and
 * subscribes to player events. It then takes the in-hand tool from the pool or creates it, and
 * only after that starts the machine, because the idle and action states call the tool on every
 * update. Player event names reach the current state through ReceiveMessage: "StartUse" moves idle
 * to action and "StopUse" moves it back. Deactivation unsubscribes and returns the tool to the
 * pool, which leaves the tool field null until the next activation.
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
    public class VacuumCleanerItemController : BaseItemController, ISubscriber
    {
        /// <summary>
        /// Built once in OnInitialize and reused on every activation, so per-visit values such as
        /// the entry countdown are reset in Enter, not in the constructors.
        /// </summary>
        private BaseVacuumCleanerWeaponState _enterState;
        private BaseVacuumCleanerWeaponState _idleState;
        private BaseVacuumCleanerWeaponState _actionState;

        /// <summary>
        /// Set by SpawnToolInHand and cleared by PushModelToPull; the idle and action states use it
        /// without a null check, so they must only run between those two calls.
        /// </summary>
        private VacuumCleanerToolController _toolController;

        protected override void OnInitialize()
        {
            _enterState = new VacuumCleanerEnterState(this);
            _idleState = new VacuumCleanerIdleState(this);
            _actionState = new VacuumCleanerActionState(this);
        }

        protected override void OnActivate()
        {
            UiEventsBroadcaster.Instance.Publish(UiEventType.UiModeChange,
                new UiModeChangeMessage(nameof(PlayerControlsMode), PlayerControlsMode.MeleeItem));
            EventBus.Instance.Subscribe(Topic.PlayerEvents, this);

            SpawnToolInHand();

            // The machine restarts in the entry state on each activation, so switching back to the
            // vacuum waits the half second again before idle begins.
            ActionFsm.GoTo(_enterState);
        }

        protected override void OnDeactivate()
        {
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);

            PushModelToPull();
        }

        public override void ManualDestroy()
        {
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
        }

        private void SpawnToolInHand()
        {
            _toolController = GetToolModel();
            _toolController.SetSelectedItem(SelectedItem.Item);
        }

        /// <summary>
        /// The as cast turns both an empty pool and a pooled object of another type into null, and
        /// only then is a new copy created under the hands' weapon placer. Initialize and
        /// OnObjectGetFromPull are called here only on that new copy.
        /// </summary>
        private VacuumCleanerToolController GetToolModel()
        {
            var toolController = PoolController.Pop(SelectedItem.Item.PrefabsProperties.InHandPrefab) as
                VacuumCleanerToolController;
            if (toolController == null)
            {
                var weaponGO = AssetResourcesManager.
                    InstantiateFromReferenceScaleAndPositionSaving(SelectedItem.Item.PrefabsProperties.InHandPrefab,
                        HandsController.WeaponPlacer);

                toolController = weaponGO.GetComponent<VacuumCleanerToolController>();
                toolController.Initialize();
                toolController.OnObjectGetFromPull();
            }

            return toolController;
        }

        private void PushModelToPull()
        {
            // Pushed under the same in-hand prefab key that GetToolModel pops with, so a later
            // activation of this item can get the same instance back.
            PoolController.Push(SelectedItem.Item.PrefabsProperties.InHandPrefab, _toolController, false);
            _toolController = null;
        }

        /// <summary>
        /// Only PlayerEvents messages are forwarded, and only by name; CustomData is not passed, so
        /// these states always receive data as null.
        /// </summary>
        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            if (baseMessage.MessageType == Topic.PlayerEvents)
            {
                ActionFsm.CurrentState.ReceiveNewEvent(baseMessage.MessageName);
            }
        }

        #region States

        public class BaseVacuumCleanerWeaponState : ItemControllerState
        {
            protected VacuumCleanerItemController _itemController;

            public BaseVacuumCleanerWeaponState(VacuumCleanerItemController itemController) : base(itemController
                .ActionFsm)
            {
                _itemController = itemController;
            }
        }

        public class VacuumCleanerEnterState : BaseVacuumCleanerWeaponState
        {
            private float _animationTime;

            public VacuumCleanerEnterState(VacuumCleanerItemController itemController) : base(itemController)
            {
            }

            public override void Enter()
            {
                _animationTime = .5f;
            }

            /// <summary>
            /// Example: with 0.2 s frames the countdown goes 0.5, 0.3, 0.1, then -0.1, so idle is
            /// entered on the third update. The tool is not updated during this delay.
            /// </summary>
            public override void Update(float delta)
            {
                _animationTime -= delta;
                if (_animationTime <= 0)
                {
                    GoTo(_itemController._idleState);
                }
            }
        }

        public class VacuumCleanerIdleState : BaseVacuumCleanerWeaponState
        {
            public VacuumCleanerIdleState(VacuumCleanerItemController itemController) : base(itemController)
            {
            }

            public override void Enter()
            {
                _itemController.HandsController.SetAnimationTrigger("Idle");
            }

            public override void Update(float delta)
            {
                // Idle keeps updating the tool every frame, just as the action state does.
                _itemController._toolController.ManualUpdate(delta);
            }

            public override void Exit()
            {
                _itemController.HandsController.ResetAnimationTrigger("Idle");
            }

            public override void ReceiveNewEvent(string name, object data = null)
            {
                switch (name)
                {
                    // StartUse only takes effect while the tool reports CanInteract; otherwise the
                    // state stays idle and the event is dropped.
                    case "StartUse"
                        when _itemController._toolController.CanInteract:
                        GoTo(_itemController._actionState);
                        break;
                }
            }
        }

        public class VacuumCleanerActionState : BaseVacuumCleanerWeaponState
        {
            public VacuumCleanerActionState(VacuumCleanerItemController itemController) : base(itemController)
            {
            }

            /// <summary>
            /// Interaction is switched on together with the action animation, and Exit switches
            /// both off, so leaving this state always stops the tool.
            /// </summary>
            public override void Enter()
            {
                _itemController.HandsController.SetAnimationTrigger("Action");
                _itemController._toolController.SetInteractState(true);
            }

            public override void Exit()
            {
                _itemController.HandsController.ResetAnimationTrigger("Action");
                _itemController._toolController.SetInteractState(false);
            }

            public override void Update(float delta)
            {
                _itemController._toolController.ManualUpdate(delta);
            }

            public override void ReceiveNewEvent(string name, object data = null)
            {
                switch (name)
                {
                    // StopUse is the only event handled here; it returns to idle, whose Enter sets
                    // the Idle trigger again.
                    case "StopUse":
                        GoTo(_itemController._idleState);
                        break;
                }
            }
        }

        #endregion
    }
}
