/*
 * Runs the tile tool held in the player's hands and the putty effect that goes with it. Activation
 * switches the HUD to melee controls, subscribes to player events, registers with the hands
 * controller, takes the in-hand model from the pool or instantiates it, and starts the machine.
 * The machine waits half a second in Enter, then idles. StartUse moves it to Action only when the
 * tool reports it can interact and there is enough money, and StopUse brings it back. Animation
 * events "TilePuttyScale" and "DisablePutty" use DOTween to grow or hide the tool's putty
 * transform.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.SoundManagement;
using DG.Tweening;
using GameLogicScripts.GameDataManagement.CommonGameUi.ConcreteUiEvents;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers.ActionFSM.ItemControllerFsm;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerUi.PlayerHUD;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    public class TileItemController : BaseItemController, ISubscriber
    {
        /// <summary>
        /// Private, yet reachable by the nested state classes, which C# allows for types declared
        /// inside this class.
        /// </summary>
        private BaseTileWeaponState _enterState;
        private BaseTileWeaponState _idleState;
        private BaseTileWeaponState _actionState;
        
        /// <summary>
        /// Set on activation and nulled on deactivation. The states and OnAnimationEvent use it
        /// without a null check.
        /// </summary>
        protected TileToolController ToolController;
        
        #region PUBLIC

        protected override void OnInitialize()
        {
            _enterState = new TileEnterState(this);
            _idleState = new TileIdleState(this);
            _actionState = new TileActionState(this);
        }

        protected override void OnActivate()
        {
            UiEventsBroadcaster.Instance.Publish(UiEventType.UiModeChange, 
                new UiModeChangeMessage("PlayerControlsMode", PlayerControlsMode.MeleeItem));
            
            EventBus.Instance.Subscribe(Topic.PlayerEvents, this);
            HandsController.ItemController = this;

            // Spawned before the machine starts, because Idle and Action call ManualUpdate on the
            // tool.
            SpawnToolInHand();
            ActionFsm.GoTo(_enterState);
        }

        protected override void OnDeactivate()
        {
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
            // Returns the model to the pool and clears the reference.
            PushModelToPull();
        }

        public override void ManualDestroy()
        {
            // Only unsubscribes. The tool is pooled in OnDeactivate.
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
        }

        public override void OnAnimationEvent(string data)
        {
            if (data == "TilePuttyScale")
            {
                // The sound is started with the forced play call so it runs alongside the putty
                // tween.
                SoundManager.Instance.PlayGameFxForced("plastering", 0, 1f, false);
                // Tweens the putty's Z scale to 0.14 over 0.9 s with an InQuad ease. OnStart
                // activates the object, so it becomes visible only once the tween actually begins.
                ToolController.TilePuttyTransform.DOScaleZ(0.14F, 0.9f).OnStart(
                    () => { ToolController.TilePuttyTransform.gameObject.SetActive(true); }).SetEase(Ease.InQuad);

            } else if (data == "DisablePutty")
            {
                // A near-instant tween (0.0001 s) to 0.001 collapses the putty. OnComplete then
                // deactivates it, leaving it flat for the next TilePuttyScale.
                ToolController.TilePuttyTransform.DOScaleZ(0.001f, 0.0001f).OnComplete(() =>
                {
                    ToolController.TilePuttyTransform.gameObject.SetActive(false);
                });
            }
        }
        #endregion

        #region PRIVATE
        
        private void SpawnToolInHand()
        {
            ToolController = GetToolModel();
            ToolController.SetSelectedItem(SelectedItem.Item);
        }

        private TileToolController GetToolModel()
        {
            // Pool lookup keyed by the in-hand prefab. A null or mismatched pop falls through to
            // instantiation.
            TileToolController toolModelController = PoolController.Pop(
                SelectedItem.Item.PrefabsProperties.InHandPrefab) as TileToolController;
            if (toolModelController == null)
            {
                // This controller uses the position-saving instantiation variant, so the new model
                // keeps both the reference scale and position under the weapon placer.
                GameObject weaponGo = AssetResourcesManager.InstantiateFromReferenceScaleAndPositionSaving(
                    SelectedItem.Item.PrefabsProperties.InHandPrefab, 
                    HandsController.WeaponPlacer
                );
                // Removes a "(Clone)" suffix from the instance name if one is present. A name
                // without it is left unchanged.
                weaponGo.name = weaponGo.name.Replace("(Clone)", string.Empty);
                
                toolModelController = weaponGo.GetComponent<TileToolController>();
                // Initialize and OnObjectGetFromPull bring a new instance to the same state as a
                // pooled one.
                toolModelController.Initialize();
                toolModelController.OnObjectGetFromPull();
            }

            return toolModelController;
        }

        private void PushModelToPull()
        {
            PoolController.Push(SelectedItem.Item.PrefabsProperties.InHandPrefab, ToolController, false);
            ToolController = null;
        }

        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            if (baseMessage.MessageType == Topic.PlayerEvents)
            {
                // Only the message name reaches the states. None of the tile states read data.
                ActionFsm.CurrentState.ReceiveNewEvent(baseMessage.MessageName);
            }
        }
        #endregion
        #region FSM

        public class BaseTileWeaponState : ItemControllerState
        {
            protected TileItemController _itemController;

            /// <summary>
            /// Binds the state to the controller's ActionFsm as it is at construction in
            /// OnInitialize.
            /// </summary>
            public BaseTileWeaponState(TileItemController itemController) : base(itemController.ActionFsm)
            {
                _itemController = itemController;
            }
        }
        
        public class TileEnterState : BaseTileWeaponState
        {
            private float _animationTime;

            public TileEnterState(TileItemController itemController) : base(itemController) {}

            public override void Enter()
            {
                // Reset on each entry. Example: with 0.3 s frames the timer goes 0.2 and then
                // -0.1, so Idle begins on the second update.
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
        
        public class TileIdleState : BaseTileWeaponState
        {
            public TileIdleState(TileItemController itemController) : base(itemController)
            {
                
            }

            public override void Enter()
            {
                // Exit resets this trigger so it does not fire after the move to Action.
                _itemController.HandsController.SetAnimationTrigger("Idle");
            }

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
                    case "StartUse":
                        // Both checks must pass. Otherwise StartUse is dropped and the state stays
                        // Idle with no feedback from this class.
                        if (_itemController.ToolController.CanInteract &&
                            _itemController.ToolController.IsEnoughMoney)
                        {
                            GoTo(_itemController._actionState);
                        }
                        break;
                }
            }
        }
        
        public class TileActionState : BaseTileWeaponState
        {
            public TileActionState(TileItemController itemController) : base(itemController) {}

            public override void Enter()
            {
                _itemController.HandsController.SetAnimationTrigger("Action");
                // Interaction is on for the whole Action state and is switched off in Exit on any
                // transition out.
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
                    case "StopUse":
                        // Returning to Idle means the next StartUse has to pass the interact and
                        // money checks again.
                        GoTo(_itemController._idleState);
                        break;
                }
            }
        }
        
        #endregion
    }
}
