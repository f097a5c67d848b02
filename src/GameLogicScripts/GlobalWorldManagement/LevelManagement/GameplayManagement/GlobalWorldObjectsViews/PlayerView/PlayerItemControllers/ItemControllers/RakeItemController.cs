/*
 * Drives the rake held in the player's hands. Activation switches the HUD to melee controls,
 * subscribes to player events, takes the in-hand model from the pool or instantiates it under the
 * hands' weapon placer, and starts a three-state machine. The machine stays in Enter for half a
 * second, then idles, and StartUse and StopUse messages forwarded by ReceiveMessage move it
 * between Idle and Action. Idle and Action tick the tool every frame, and Action keeps the tool's
 * interact state on. Deactivation unsubscribes and returns the model to the pool, and the "raking"
 * animation event plays the tool's sound.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.SoundManagement;
using GameLogicScripts.GameDataManagement.CommonGameUi.ConcreteUiEvents;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers.ActionFSM.ItemControllerFsm;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerUi.PlayerHUD;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    public class RakeItemController : BaseItemController, ISubscriber
    {
        /// <summary>
        /// The state objects are built once in OnInitialize and reused on every activation. Any
        /// per-entry data, such as the enter timer, is therefore reset in Enter rather than in a
        /// constructor.
        /// </summary>
        protected BaseRakeState EnterState;
        protected BaseRakeState IdleState;
        protected BaseRakeState ActionState;
        
        /// <summary>
        /// SpawnToolInHand sets this on activation and PushModelToPull clears it to null on
        /// deactivation. The Idle and Action states dereference it without a null check, so they
        /// rely on it being set while the item is active.
        /// </summary>
        protected RakeToolController RakeToolController;

        #region PUBLIC

        protected override void OnInitialize()
        {
            EnterState = new RakeEnterState(this);
            IdleState = new RakeIdleState(this);
            ActionState = new RakeActionState(this);
        }

        protected override void OnActivate()
        {
            // Switches the HUD's player controls to the melee layout first.
            UiEventsBroadcaster.Instance.Publish(UiEventType.UiModeChange, 
                new UiModeChangeMessage("PlayerControlsMode", PlayerControlsMode.MeleeItem));
            
            EventBus.Instance.Subscribe(Topic.PlayerEvents, this);
            HandsController.ItemController = this;
            
            // The tool has to exist before the machine can reach Idle, because Idle's Update calls
            // ManualUpdate on it.
            SpawnToolInHand();
            ActionFsm.GoTo(EnterState);
        }

        protected override void OnDeactivate()
        {
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
            // Gives the model back to the pool and drops the reference, so a "raking" event that
            // arrives later finds it null and plays nothing.
            PushModelToPull();
        }

        public override void ManualDestroy()
        {
            // Only unsubscribes. The in-hand model goes back to the pool in OnDeactivate, not
            // here.
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
        }

        public override void OnAnimationEvent(string data)
        {
            // The null check skips animation events that arrive after deactivation has already
            // returned the model.
            if (RakeToolController != null && data == "raking")
            {
                RakeToolController.PlayRakingSfx();
            }
        }

        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            if (baseMessage.MessageType == Topic.PlayerEvents)
            {
                // Only the message name is forwarded, not any custom data. None of the rake states
                // read data.
                ActionFsm.CurrentState.ReceiveNewEvent(baseMessage.MessageName);
            }
        }

        #endregion

        #region PRIVATE

        private void SpawnToolInHand()
        {
            RakeToolController = GetToolModel();
            RakeToolController.SetSelectedItem(SelectedItem.Item);
        }

        private RakeToolController GetToolModel()
        {
            // Reuses a pooled instance keyed by the in-hand prefab. The as-cast yields null both
            // when the pool returns nothing and when it returns another type, and either case
            // falls through to instantiation.
            RakeToolController toolModelController = PoolController.Pop(
                     SelectedItem.Item.PrefabsProperties.InHandPrefab) as RakeToolController;
            if (toolModelController == null)
            {
                // A fresh model is created under the hands' weapon placer. It then goes through
                // Initialize and OnObjectGetFromPull, the same steps as an object taken from the
                // pool.
                GameObject weaponGo = AssetResourcesManager.InstantiateFromReferenceScaleSaving(
                    SelectedItem.Item.PrefabsProperties.InHandPrefab, 
                    HandsController.WeaponPlacer);
                toolModelController = weaponGo.GetComponent<RakeToolController>();
                toolModelController.Initialize();
                toolModelController.OnObjectGetFromPull();
            }

            return toolModelController;
        }

        private void PushModelToPull()
        {
            PoolController.Push(SelectedItem.Item.PrefabsProperties.InHandPrefab, RakeToolController, false);
            RakeToolController = null;
        }
        
        #endregion
        
        #region FSM

        /// <summary>
        /// Gives each rake state a back-reference to its controller and binds it to the
        /// controller's ActionFsm as that field is at construction time.
        /// </summary>
        public class BaseRakeState : ItemControllerState
        {
            protected RakeItemController RakeItemController;

            public BaseRakeState(RakeItemController rakeItemController) : base(rakeItemController.ActionFsm)
            {
                RakeItemController = rakeItemController;
            }
        }
        
        public class RakeEnterState : BaseRakeState
        {
            private float _animationTime;
            
            public RakeEnterState(RakeItemController rakeItemController) : base(rakeItemController) {}

            public override void Enter()
            {
                // Restarted on every entry because the same state object serves every activation.
                _animationTime = 0.5f;
            }

            public override void Update(float delta)
            {
                // Example: with 0.2 s frames the timer reads 0.3, then 0.1, then -0.1, so the
                // switch to Idle happens on the third update. This state has no handler of its own
                // for StartUse during that half second.
                _animationTime -= delta;
                if (_animationTime <= 0)
                {
                    GoTo(RakeItemController.IdleState);
                }
            }
        }
        
        public class RakeIdleState : BaseRakeState
        {
            public RakeIdleState(RakeItemController rakeItemController) : base(rakeItemController) {}

            public override void Enter()
            {
                // Exit resets this trigger, so an Idle trigger that was never consumed cannot fire
                // after the switch to Action.
                RakeItemController.HandsController.SetAnimationTrigger("Idle");
            }

            public override void Update(float delta)
            {
                RakeItemController.RakeToolController.ManualUpdate(delta);
            }

            public override void Exit()
            {
                RakeItemController.HandsController.ResetAnimationTrigger("Idle");
            }

            public override void ReceiveNewEvent(string name, object data = null)
            {
                switch (name)
                {
                    case "StartUse":
                        // Every other message name is ignored while idle.
                        GoTo(RakeItemController.ActionState);
                        break;
                }
            }
        }
        
        public class RakeActionState : BaseRakeState
        {
            public RakeActionState(RakeItemController rakeItemController) : base(rakeItemController) {}

            public override void Enter()
            {
                RakeItemController.HandsController.SetAnimationTrigger("Action");
                // Interaction stays on for the whole Action state. Exit switches it off again,
                // whichever transition leaves the state.
                RakeItemController.RakeToolController.SetInteractState(true);
            }

            public override void Exit()
            {
                RakeItemController.HandsController.ResetAnimationTrigger("Action");
                RakeItemController.RakeToolController.SetInteractState(false);
            }

            public override void Update(float delta)
            {
                RakeItemController.RakeToolController.ManualUpdate(delta);
            }

            public override void ReceiveNewEvent(string name, object data = null)
            {
                switch (name)
                {
                    case "StopUse":
                        // Once back in Idle, another StartUse is needed to act again.
                        GoTo(RakeItemController.IdleState);
                        break;
                }
            }
        }
        
        #endregion
    }
}
