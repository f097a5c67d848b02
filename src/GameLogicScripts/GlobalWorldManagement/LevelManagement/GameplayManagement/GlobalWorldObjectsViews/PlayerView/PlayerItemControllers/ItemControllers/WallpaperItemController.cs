/*
 * Drives a wallpaper tool held in the player's hands through three states: a half-second entry
 * delay, idle, and action. Activation publishes the melee controls mode, subscribes to player
 * events, gets the tool from the pool or creates it under the hands' weapon placer, and then
 * starts the machine. The tool must exist before the machine starts, because idle and action
 * update it each frame. Moving from idle to action needs both the tool's CanInteract and
 * IsEnoughMoney to be true, and "StopUse" returns to idle. Deactivation unsubscribes and pools the
 * tool again, clearing the reference.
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
    public class WallpaperItemController : BaseItemController, ISubscriber
    {
        /// <summary>
        /// The three states are built once in OnInitialize and shared across activations; each one
        /// reaches its siblings through this controller for transitions.
        /// </summary>
        private BaseWallpaperWeaponState _enterState;
        private BaseWallpaperWeaponState _idleState;
        private BaseWallpaperWeaponState _actionState;

        /// <summary>
        /// Protected, unlike the vacuum's private field. It is assigned on activation, nulled on
        /// deactivation, and used unchecked by the idle and action states.
        /// </summary>
        protected WallpaperToolController ToolController;

        protected override void OnInitialize()
        {
            _enterState = new WallpaperEnterState(this);
            _idleState = new WallpaperIdleState(this);
            _actionState = new WallpaperActionState(this);
        }

        protected override void OnActivate()
        {
            UiEventsBroadcaster.Instance.Publish(UiEventType.UiModeChange,
                new UiModeChangeMessage(nameof(PlayerControlsMode), PlayerControlsMode.MeleeItem));
            EventBus.Instance.Subscribe(Topic.PlayerEvents, this);

            SpawnToolInHand();

            // Entering the delay state on every activation means a re-selected wallpaper tool
            // always waits the full half second before idle.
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
            ToolController = GetToolModel();
            ToolController.SetSelectedItem(SelectedItem.Item);
        }

        /// <summary>
        /// A null result from Pop, or a pooled object that is not a WallpaperToolController, leads
        /// to a new instance. Only that new instance is initialized and given OnObjectGetFromPull
        /// here; this copy is placed with InstantiateFromReferenceTransformSaving.
        /// </summary>
        private WallpaperToolController GetToolModel()
        {
            var toolController = PoolController.Pop(SelectedItem.Item.PrefabsProperties.InHandPrefab) as
                WallpaperToolController;
            if (toolController == null)
            {
                var weaponGO = AssetResourcesManager.
                    InstantiateFromReferenceTransformSaving(SelectedItem.Item.PrefabsProperties.InHandPrefab,  HandsController.WeaponPlacer);

                toolController = weaponGO.GetComponent<WallpaperToolController>();
                toolController.Initialize();
                toolController.OnObjectGetFromPull();
            }

            return toolController;
        }

        /// <summary>
        /// Uses the same in-hand prefab key as GetToolModel, so the instance can be popped again on
        /// the next activation of this item.
        /// </summary>
        private void PushModelToPull()
        {
            PoolController.Push(SelectedItem.Item.PrefabsProperties.InHandPrefab, ToolController, false);
            ToolController = null;
        }

        /// <summary>
        /// Forwards only the event name, so every state here sees data as null.
        /// </summary>
        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            if (baseMessage.MessageType == Topic.PlayerEvents)
            {
                ActionFsm.CurrentState.ReceiveNewEvent(baseMessage.MessageName);
            }
        }

        #region States

        public class BaseWallpaperWeaponState : ItemControllerState
        {
            protected WallpaperItemController _itemController;

            public BaseWallpaperWeaponState(WallpaperItemController itemController) : base(itemController.ActionFsm)
            {
                _itemController = itemController;
            }
        }

        public class WallpaperEnterState : BaseWallpaperWeaponState
        {
            private float _animationTime;

            public WallpaperEnterState(WallpaperItemController itemController) : base(itemController)
            {
            }

            public override void Enter()
            {
                _animationTime = .5f;
            }

            /// <summary>
            /// Example: with 0.3 s frames the countdown goes 0.5, 0.2, then -0.1, so idle starts on
            /// the second update.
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

        public class WallpaperIdleState : BaseWallpaperWeaponState
        {
            public WallpaperIdleState(WallpaperItemController itemController) : base(itemController)
            {
            }

            public override void Enter()
            {
                _itemController.HandsController.SetAnimationTrigger("Idle");
            }

            /// <summary>
            /// The tool is updated in idle too, so CanInteract and IsEnoughMoney come from the tool
            /// as it was last updated.
            /// </summary>
            public override void Update(float delta)
            {
                _itemController.ToolController.ManualUpdate(delta);
            }

            public override void Exit()
            {
                _itemController.HandsController.ResetAnimationTrigger("Idle");
            }

            public override void ReceiveNewEvent(string name, object data = null)
            {
                switch (name)
                {
                    // StartUse is ignored unless both checks pass; if either one is false, the
                    // state stays idle and no animation or interaction starts.
                    case "StartUse" when _itemController.ToolController.CanInteract && _itemController.ToolController.IsEnoughMoney:
                        GoTo(_itemController._actionState);
                        break;
                }
            }
        }

        public class WallpaperActionState : BaseWallpaperWeaponState
        {
            public WallpaperActionState(WallpaperItemController itemController) : base(itemController)
            {
            }

            /// <summary>
            /// The Action trigger and the tool's interact flag are set together here and cleared
            /// together in Exit, so they cannot stay out of step across transitions.
            /// </summary>
            public override void Enter()
            {
                _itemController.HandsController.SetAnimationTrigger("Action");
                _itemController.ToolController.SetInteractState(true);
            }

            public override void Exit()
            {
                _itemController.HandsController.ResetAnimationTrigger("Action");
                _itemController.ToolController.SetInteractState(false);
            }

            public override void Update(float delta)
            {
                _itemController.ToolController.ManualUpdate(delta);
            }

            public override void ReceiveNewEvent(string name, object data = null)
            {
                switch (name)
                {
                    // StopUse leads back to idle, whose Enter sets the Idle trigger again.
                    case "StopUse":
                        GoTo(_itemController._idleState);
                        break;
                }
            }
        }

        #endregion
    }
}
