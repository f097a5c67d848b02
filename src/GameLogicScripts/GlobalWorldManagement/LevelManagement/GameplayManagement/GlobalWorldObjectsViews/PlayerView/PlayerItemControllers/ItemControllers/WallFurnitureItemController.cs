/*
 * Lets the player place wall furniture by driving a placement template through a machine with a
 * single idle state. Activation publishes the construction controls mode, subscribes to player
 * events, takes the template from the pool or creates it, and then enters idle. Idle updates the
 * template every frame and turns incoming events and their CustomData into placement or rotation
 * calls. Deactivation unsubscribes and pushes the template back to the pool under its template
 * prefab key.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using GameLogicScripts.GameDataManagement.CommonGameUi.ConcreteUiEvents;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers.ActionFSM.ItemControllerFsm;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerUi.PlayerHUD;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WallFurnitureItems;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    public class WallFurnitureItemController : BaseItemController, ISubscriber
    {
        /// <summary>
        /// Holds the active template between OnActivate and OnDeactivate; PushModelToPull sets it
        /// back to null, and the idle state uses it without a null check.
        /// </summary>
        public WallFurnitureItemTemplateController WallFurnitureItemTemplateController;

        /// <summary>
        /// Created once in OnInitialize and reused for every activation. It is the only state this
        /// controller enters.
        /// </summary>
        protected BaseWallPlacedItemState IdleState;

        protected override void OnInitialize()
        {
            IdleState = new WallPlacedItemIdleState(this);
        }

        protected override void OnActivate()
        {
            UiEventsBroadcaster.Instance.Publish(UiEventType.UiModeChange,
                new UiModeChangeMessage(nameof(PlayerControlsMode), PlayerControlsMode.ConstructionItem));
            EventBus.Instance.Subscribe(Topic.PlayerEvents, this);

            SpawnFurnitureTemplate();
            ActionFsm.GoTo(IdleState);
        }

        private void SpawnFurnitureTemplate()
        {
            WallFurnitureItemTemplateController = GetWallPlacedTemplate();
            WallFurnitureItemTemplateController.SetSelectedItem(SelectedItem.Item);
        }

        /// <summary>
        /// Unlike the in-hand tools in this document, a new template is created without the hands'
        /// weapon placer as its parent. A pooled one is returned without Initialize or
        /// OnObjectGetFromPull being called here.
        /// </summary>
        private WallFurnitureItemTemplateController GetWallPlacedTemplate()
        {
            var templateController = PoolController.Pop(SelectedItem.Item.PrefabsProperties.TemplatePrefab) as
                WallFurnitureItemTemplateController;
            if (templateController == null)
            {
                var weaponGO = AssetResourcesManager.
                    InstantiateFromReferenceScaleSaving(SelectedItem.Item.PrefabsProperties.TemplatePrefab);

                templateController = weaponGO.GetComponent<WallFurnitureItemTemplateController>();
                templateController.Initialize();
                templateController.OnObjectGetFromPull();
            }

            return templateController;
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

        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            if (baseMessage.MessageType == Topic.PlayerEvents)
            {
                // Unlike the tool controllers, this forwards CustomData, because the rotation
                // events carry their argument in it.
                ActionFsm.CurrentState.ReceiveNewEvent(baseMessage.MessageName, baseMessage.CustomData);
            }
        }
        
        private void PushModelToPull()
        {
            PoolController.Push(SelectedItem.Item.PrefabsProperties.TemplatePrefab, WallFurnitureItemTemplateController, false);
            WallFurnitureItemTemplateController = null;
        }
        
        #region States

        public class BaseWallPlacedItemState : ItemControllerState
        {
            protected WallFurnitureItemController WallFurnitureItemController;

            public BaseWallPlacedItemState(WallFurnitureItemController wallFurnitureItemController) : base(
                wallFurnitureItemController.ActionFsm)
            {
                WallFurnitureItemController = wallFurnitureItemController;
            }
        }

        public class WallPlacedItemIdleState : BaseWallPlacedItemState
        {
            public WallPlacedItemIdleState(WallFurnitureItemController wallFurnitureItemController) : base(wallFurnitureItemController)
            {
            }

            public override void Update(float delta)
            {
                WallFurnitureItemController.WallFurnitureItemTemplateController.ManualUpdate(delta);
            }

            public override void ReceiveNewEvent(string name, object data = null)
            {
                switch (name)
                {
                    // Placing does not change state: the machine stays in idle and keeps updating
                    // the same template afterwards.
                    case "StartUse":
                        WallFurnitureItemController.WallFurnitureItemTemplateController.PlaceWallFurnitureItem();
                        break;
                    case "RotateTemplate":
                        // RotateTemplate expects a boxed bool and RotateTemplateByAngle a boxed
                        // float. Unboxing throws NullReferenceException when data is null and
                        // InvalidCastException for any other type, including a boxed double.
                        WallFurnitureItemController.WallFurnitureItemTemplateController.RotateClampedToMainCardinals((bool)data);
                        break;
                    case "RotateTemplateByAngle":
                        WallFurnitureItemController.WallFurnitureItemTemplateController.Rotate((float)data);
                        break;
                }
            }
        }

        #endregion
    }
}
