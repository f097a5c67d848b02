using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemHolderManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.PlayerPda;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers
{
    /// <summary>
    /// Holds the PDA: taking it opens its panel, putting it away hides it. An item chosen in the
    /// PDA's shop leaves the PDA and comes into the hands, to be paid for when it is placed.
    /// </summary>
    public class PlayerPdaItemController : BaseItemController, ISubscriber
    {
        private PlayerPdaController _pdaController;

        protected override void OnActivate()
        {
            EventBus.Instance.Subscribe(Topic.PlayerEvents, this);

            _pdaController = PoolController.Pop(SelectedItem.Item.PrefabsProperties.InHandPrefab) as PlayerPdaController;
            if (_pdaController == null)
            {
                _pdaController = AssetResourcesManager.InstantiateFromReferenceTransformSaving(
                    SelectedItem.Item.PrefabsProperties.InHandPrefab, HandsController.WeaponPlacer).GetComponent<PlayerPdaController>();
                _pdaController.Initialize();
                _pdaController.OnObjectGetFromPull();
            }

            _pdaController.SetSelectedItem(SelectedItem.Item);
            _pdaController.ActivateUi();
        }

        protected override void OnDeactivate()
        {
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
            _pdaController.DeactivateUi();
            PoolController.Push(SelectedItem.Item.PrefabsProperties.InHandPrefab, _pdaController, false);
        }

        /// <summary>
        /// The PDA's panel lives on the UI root, so it goes with the level.
        /// </summary>
        public override void ManualDestroy()
        {
            EventBus.Instance.Unsubscribe(Topic.PlayerEvents, this);
            _pdaController?.DestroyUi();
        }

        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            if (baseMessage.MessageName == "LeavePad")
            {
                var selection = (KeyValuePair<string, ItemHolder>) baseMessage.CustomData;
                if (selection.Key == "SelectShopItem")
                {
                    EventBus.Instance.Publish(Topic.InventoryEvents,
                        new BaseEventBusMessage(Topic.InventoryEvents, "SelectItem", selection.Value));
                }
            }
        }
    }
}
