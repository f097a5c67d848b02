/*
 * Controls the sale terminal held in the player's hands, using the same pooled-model and
 * three-state pattern as the rake. Activation switches the HUD to melee controls, hides the
 * interaction hint, subscribes to player events, takes the in-hand model from the pool or
 * instantiates it under the weapon placer, and enters the Enter state. After half a second the
 * machine idles. StartUse then moves it to Action, which calls SaleObject once on entry, and
 * StopUse returns it to Idle. Deactivation unsubscribes and pushes the model back to the pool.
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
    public class SaleTerminalItemController : BaseItemController, ISubscriber
    {
        /// <summary>
        /// Built once in OnInitialize and reused across activations, so each state resets its own
        /// per-entry data in Enter.
        /// </summary>
        protected BaseSaleTerminalState EnterState;
        protected BaseSaleTerminalState IdleState;
        protected BaseSaleTerminalState ActionState;
        
        /// <summary>
        /// Non-null only between SpawnToolInHand and PushModelToPull. The Idle and Action states
        /// call into it without checking.
        /// </summary>
        protected SaleTerminalToolController SaleTerminalToolController;

        #region PUBLIC

        protected override void OnInitialize()
        {
            EnterState = new SaleTerminalEnterState(this);
            IdleState = new SaleTerminalIdleState(this);
            ActionState = new SaleTerminalActionState(this);
        }

        protected override void OnActivate()
        {
            UiEventsBroadcaster.Instance.Publish(UiEventType.UiModeChange, 
                new UiModeChangeMessage("PlayerControlsMode", PlayerControlsMode.MeleeItem));
            
            // Besides switching controls, activation asks the UI to hide any interaction hint that
            // is showing.
            UiEventsBroadcaster.Instance.Publish(UiEventType.InteractWithObject, 
                new UiEventBase(UiEventType.InteractWithObject, "HideInteractionHint"));
            
            EventBus.Instance.Subscribe(Topic.PlayerEvents, this);
            
            // The tool is spawned before the machine starts, because Idle and Action call
            // ManualUpdate on it every frame.
            SpawnToolInHand();
            ActionFsm.GoTo(EnterState);
        }

        protected override void OnDeactivate()
        {
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
            // Returns the model to the pool and clears the field.
            PushModelToPull();
        }

        public override void ManualDestroy()
        {
            // Unsubscribing is the only cleanup here. The model is returned in OnDeactivate.
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
        }

        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            if (baseMessage.MessageType == Topic.PlayerEvents)
            {
                // Forwards only the message name to whichever state is current. The states handle
                // StartUse or StopUse and ignore everything else.
                ActionFsm.CurrentState.ReceiveNewEvent(baseMessage.MessageName);
            }
        }

        #endregion

        #region PRIVATE

        private void SpawnToolInHand()
        {
            SaleTerminalToolController = GetToolModel();
            SaleTerminalToolController.SetSelectedItem(SelectedItem.Item);
        }

        private SaleTerminalToolController GetToolModel()
        {
            // Takes a pooled model keyed by the in-hand prefab. A null pop, or an object that is
            // not a SaleTerminalToolController, leaves the variable null and leads to
            // instantiation below.
            SaleTerminalToolController toolModelController = PoolController.Pop(
                     SelectedItem.Item.PrefabsProperties.InHandPrefab) as SaleTerminalToolController;
            if (toolModelController == null)
            {
                // New instances are parented to the hands' weapon placer and run through
                // Initialize and OnObjectGetFromPull, matching the setup of a pooled instance.
                GameObject weaponGo = AssetResourcesManager.InstantiateFromReferenceScaleSaving(
                    SelectedItem.Item.PrefabsProperties.InHandPrefab, 
                    HandsController.WeaponPlacer);
                toolModelController = weaponGo.GetComponent<SaleTerminalToolController>();
                toolModelController.Initialize();
                toolModelController.OnObjectGetFromPull();
            }

            return toolModelController;
        }

        private void PushModelToPull()
        {
            // Pooled under the same in-hand prefab key that GetToolModel pops with, so the next
            // activation can reuse this model.
            PoolController.Push(SelectedItem.Item.PrefabsProperties.InHandPrefab, SaleTerminalToolController, false);
            SaleTerminalToolController = null;
        }
        
        #endregion
        
        #region FSM
        
        /// <summary>
        /// Holds the back-reference the concrete states use to reach the controller's hands, tool
        /// and sibling states. The ActionFsm is read when the state is constructed.
        /// </summary>
        public class BaseSaleTerminalState : ItemControllerState
        {
            protected SaleTerminalItemController SaleTerminalItemController;

            public BaseSaleTerminalState(SaleTerminalItemController saleTerminalItemController) : base(saleTerminalItemController.ActionFsm)
            {
                SaleTerminalItemController = saleTerminalItemController;
            }
        }
        
        public class SaleTerminalEnterState : BaseSaleTerminalState
        {
            private float _animationTime;
            
            public SaleTerminalEnterState(SaleTerminalItemController saleTerminalItemController) : base(saleTerminalItemController) {}

            public override void Enter()
            {
                // Reset on every entry. Example: with 0.25 s frames the timer reaches 0.25 and
                // then 0, and the <= 0 test moves the machine to Idle on the second update.
                _animationTime = 0.5f;
            }

            public override void Update(float delta)
            {
                _animationTime -= delta;
                if (_animationTime <= 0)
                {
                    GoTo(SaleTerminalItemController.IdleState);
                }
            }
        }
        
        public class SaleTerminalIdleState : BaseSaleTerminalState
        {
            public SaleTerminalIdleState(SaleTerminalItemController saleTerminalItemController) : base(saleTerminalItemController) {}

            public override void Enter()
            {
                // Exit resets this trigger so a pending Idle trigger does not linger once Action
                // starts.
                SaleTerminalItemController.HandsController.SetAnimationTrigger("Idle");
            }

            public override void Update(float delta)
            {
                SaleTerminalItemController.SaleTerminalToolController.ManualUpdate(delta);
            }

            public override void Exit()
            {
                SaleTerminalItemController.HandsController.ResetAnimationTrigger("Idle");
            }

            public override void ReceiveNewEvent(string name, object data = null)
            {
                switch (name)
                {
                    case "StartUse":
                        // Any other message is ignored, so only StartUse leads to a sale.
                        GoTo(SaleTerminalItemController.ActionState);
                        break;
                }
            }
        }
        
        public class SaleTerminalActionState : BaseSaleTerminalState
        {
            public SaleTerminalActionState(SaleTerminalItemController saleTerminalItemController) : base(saleTerminalItemController) {}

            public override void Enter()
            {
                SaleTerminalItemController.HandsController.SetAnimationTrigger("Action");
                // The sale happens once per entry into Action, not per frame. Holding use does not
                // sell again until StopUse and another StartUse cycle the state.
                SaleTerminalItemController.SaleTerminalToolController.SaleObject();
            }

            public override void Exit()
            {
                // Exit only resets the animation trigger. This state changes no interact flag, so
                // there is nothing to undo.
                SaleTerminalItemController.HandsController.ResetAnimationTrigger("Action");
            }

            public override void Update(float delta)
            {
                SaleTerminalItemController.SaleTerminalToolController.ManualUpdate(delta);
            }

            public override void ReceiveNewEvent(string name, object data = null)
            {
                switch (name)
                {
                    case "StopUse":
                        GoTo(SaleTerminalItemController.IdleState);
                        break;
                }
            }
        }
        
        #endregion
    }
}
