/*
 * Lets the player place a surface item by carrying a template of it. Activation switches the HUD
 * to construction controls, subscribes to player events, takes the template prefab from the pool
 * or instantiates it, and enters the single Idle state. Idle ticks the template every frame and
 * turns player messages into template calls. StartUse places the item, while RotateTemplate and
 * RotateTemplateByAngle rotate the template using the message's custom data. Deactivation
 * unsubscribes and returns the template to the pool.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.SoundManagement;
using GameLogicScripts.GameDataManagement.CommonGameUi.ConcreteUiEvents;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers.ActionFSM.ItemControllerFsm;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerUi.PlayerHUD;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.SurfacePlacingItems;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    public class SurfacePlacingItemController : BaseItemController, ISubscriber
    {
        /// <summary>
        /// Public, unlike the tool fields of the other hand controllers. It is non-null only
        /// between SpawnFurnitureTemplate and PushModelToPull.
        /// </summary>
        public SurfacePlacingItemTemplateController SurfacePlacingItemTemplateController;

        /// <summary>
        /// The machine has no enter or action phase, so this one state handles every event.
        /// </summary>
        protected BaseSurfacePlacingItemState IdleState;

        #region PUBLIC

        protected override void OnInitialize()
        {
            IdleState = new SurfacePlacingItemIdleState(this);
        }

        protected override void OnActivate()
        {
            UiEventsBroadcaster.Instance.Publish(UiEventType.UiModeChange, 
                new UiModeChangeMessage("PlayerControlsMode", PlayerControlsMode.ConstructionItem));
            
            EventBus.Instance.Subscribe(Topic.PlayerEvents, this);
            
            // The template must exist before GoTo, since Idle's Update ticks it straight away.
            SpawnFurnitureTemplate();
            ActionFsm.GoTo(IdleState);
        }
        
        private void SpawnFurnitureTemplate()
        {
            SurfacePlacingItemTemplateController = GetFurnitureTemplate();
            SurfacePlacingItemTemplateController.SetSelectedItem(SelectedItem.Item);
        }
        
        private SurfacePlacingItemTemplateController GetFurnitureTemplate()
        {
            // Pooled by the template prefab rather than the in-hand prefab. A null pop, or one of
            // a different type, is handled by instantiating below.
            SurfacePlacingItemTemplateController toolModelController = PoolController.Pop(
                SelectedItem.Item.PrefabsProperties.TemplatePrefab) as SurfacePlacingItemTemplateController;
            if (toolModelController == null)
            {
                // Unlike the in-hand tools, the template is instantiated without the hands' weapon
                // placer as a parent argument.
                GameObject weaponGo = AssetResourcesManager.InstantiateFromReferenceScaleSaving(
                    SelectedItem.Item.PrefabsProperties.TemplatePrefab
                );
                toolModelController = weaponGo.GetComponent<SurfacePlacingItemTemplateController>();
                toolModelController.Initialize();
                toolModelController.OnObjectGetFromPull();
            }

            return toolModelController;
        }

        protected override void OnDeactivate()
        {
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
            // Returns the template to the pool and clears the field, so Idle's Update must not run
            // after this point.
            PushModelToPull();
        }

        public override void ManualDestroy()
        {
            // Only unsubscribes. The template is pooled in OnDeactivate.
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
        }

        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            if (baseMessage.MessageType == Topic.PlayerEvents)
            {
                // This controller also forwards CustomData, which the rotate messages need as
                // their argument.
                ActionFsm.CurrentState.ReceiveNewEvent(baseMessage.MessageName, baseMessage.CustomData);
            }
        }

        #endregion

        private void PushModelToPull()
        {
            // Unlike the hand-tool controllers, this Push passes no third argument.
            PoolController.Push(SelectedItem.Item.PrefabsProperties.TemplatePrefab, SurfacePlacingItemTemplateController);
            SurfacePlacingItemTemplateController = null;
        }
        
        #region FSM
        
        public class BaseSurfacePlacingItemState : ItemControllerState
        {
            protected SurfacePlacingItemController SurfacePlacingItemController;

            /// <summary>
            /// Keeps the controller reference and binds to the controller's ActionFsm as it is when
            /// the state is created in OnInitialize.
            /// </summary>
            public BaseSurfacePlacingItemState(SurfacePlacingItemController surfacePlacingItemController) : base(surfacePlacingItemController.ActionFsm)
            {
                SurfacePlacingItemController = surfacePlacingItemController;
            }
        }
        
        public class SurfacePlacingItemIdleState : BaseSurfacePlacingItemState
        {
            public SurfacePlacingItemIdleState(SurfacePlacingItemController surfacePlacingItemController) : base(surfacePlacingItemController) {}

            public override void Update(float delta)
            {
                SurfacePlacingItemController.SurfacePlacingItemTemplateController.ManualUpdate(delta);
            }

            public override void ReceiveNewEvent(string name, object data = null)
            {
                switch (name)
                {
                    case "StartUse":
                        // Placing does not leave the state, so each StartUse places again with the
                        // same template.
                        SurfacePlacingItemController.SurfacePlacingItemTemplateController.PlaceItem();
                        break;
                    
                    case "RotateTemplate":
                        // Data is unboxed to bool, so the sender must attach a boxed bool. A null
                        // or a different type throws here.
                        SurfacePlacingItemController.SurfacePlacingItemTemplateController.RotateClampedToMainCardinals((bool) data);
                        break;
                    
                    case "RotateTemplateByAngle":
                        // Data must be a boxed float. A double or int would throw an
                        // InvalidCastException on unboxing.
                        SurfacePlacingItemController.SurfacePlacingItemTemplateController.Rotate((float)data);
                        break;
                }
            }
        }
        
        #endregion
    }
}
