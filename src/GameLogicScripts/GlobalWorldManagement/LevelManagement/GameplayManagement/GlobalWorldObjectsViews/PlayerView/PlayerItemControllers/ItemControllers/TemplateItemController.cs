/*
 * Gives placement items a single-state cycle: Activate switches the HUD to construction mode,
 * subscribes to player events and takes the template prefab from the level pool, creating it when
 * none is there. The idle state updates the template every frame and maps "StartUse" to Place and
 * the two rotate events to the turn hooks, with the event's data as argument. Deactivate returns
 * the template to the pool.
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
    /// Holds an item the way wall furniture is held: its placement template follows the aim in a
    /// single idle state, "StartUse" places the item and the rotate events turn the template.
    /// </summary>
    public abstract class TemplateItemController<TTemplate> : BaseItemController, ISubscriber where TTemplate : ToolBaseController
    {
        private ItemControllerState _idleState;

        /// <summary>
        /// The template in use while this item is active; a move hands it the placed item.
        /// </summary>
        public TTemplate Template { get; private set; }

        protected abstract void Place();

        /// <summary>
        /// Both turn hooks do nothing unless overridden, so for a subclass that keeps them, such as
        /// the interior placer, rotate events are ignored.
        /// </summary>
        protected virtual void RotateClampedToMainCardinals(bool clockwise)
        {
        }

        protected virtual void Rotate(float angle)
        {
        }

        protected override void OnInitialize()
        {
            _idleState = new TemplateIdleState(this);
        }

        protected override void OnActivate()
        {
            UiEventsBroadcaster.Instance.Publish(UiEventType.UiModeChange,
                new UiModeChangeMessage(nameof(PlayerControlsMode), PlayerControlsMode.ConstructionItem));
            EventBus.Instance.Subscribe(Topic.PlayerEvents, this);

            string templatePrefab = SelectedItem.Item.PrefabsProperties.TemplatePrefab;
            Template = PoolController.Pop(templatePrefab) as TTemplate;
            // Null both when the pool has nothing under this key and when its object is not a
            // TTemplate; only a fresh instance gets Initialize and OnObjectGetFromPull.
            if (Template == null)
            {
                // Made with no parent given, unlike hand tools, which are created under the hands'
                // WeaponPlacer.
                Template = AssetResourcesManager.InstantiateFromReferenceScaleSaving(templatePrefab).GetComponent<TTemplate>();
                Template.Initialize();
                Template.OnObjectGetFromPull();
            }

            Template.SetSelectedItem(SelectedItem.Item);
            // There is no equip delay: the idle state acts on "StartUse" from the first event
            // after activation.
            ActionFsm.GoTo(_idleState);
        }

        protected override void OnDeactivate()
        {
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
            // Pushed under the same prefab key it was popped with; Deactivate has already set the
            // state to null, so the idle state stops updating the template before it goes back.
            PoolController.Push(SelectedItem.Item.PrefabsProperties.TemplatePrefab, Template, false);
            Template = null;
        }

        public override void ManualDestroy()
        {
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
        }

        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            if (baseMessage.MessageType == Topic.PlayerEvents)
            {
                // Unlike the hand-tool holder, the custom data is forwarded, since the rotate
                // events carry their direction or angle in it.
                ActionFsm.CurrentState.ReceiveNewEvent(baseMessage.MessageName, baseMessage.CustomData);
            }
        }

        private class TemplateIdleState : ItemControllerState
        {
            private readonly TemplateItemController<TTemplate> _itemController;

            public TemplateIdleState(TemplateItemController<TTemplate> itemController) : base(itemController.ActionFsm)
            {
                _itemController = itemController;
            }

            public override void Update(float delta)
            {
                _itemController.Template.ManualUpdate(delta);
            }

            public override void ReceiveNewEvent(string name, object data = null)
            {
                switch (name)
                {
                    // Each "StartUse" places once; there is no "StopUse" handling, and names not
                    // listed here are ignored.
                    case "StartUse":
                        _itemController.Place();
                        break;
                    case "RotateTemplate":
                        // The data must be a boxed bool here and a boxed float below; unboxing a
                        // different type, such as an int angle, throws InvalidCastException.
                        _itemController.RotateClampedToMainCardinals((bool) data);
                        break;
                    case "RotateTemplateByAngle":
                        _itemController.Rotate((float) data);
                        break;
                }
            }
        }
    }
}
