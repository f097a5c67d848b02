/*
 * Marks a fixed spot in a room where one interior item of a given PlacerType can be mounted. Its
 * collider acts as a clickable trigger and is enabled only while the matching placer mode is
 * selected and the spot is empty. The spot is set up either fresh through Initialize or from a
 * save through RestoreFromSaveModel; both end in InitializeMainData, which subscribes to
 * InteriorPlacerUpdateEvents and disables the collider. It saves the mounted item's name and work
 * flag, and frees itself when a "removed_object" message names its placed controller.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using JetBrains.Annotations;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.InteriorPlacerItems
{
    [RequireComponent(typeof(UniqueIdComponent))]
    public class InteriorPlacer : MonoBehaviour, ISubscriber
    {
        /// <summary>
        /// Compared as a plain string with the item's PlacerProperties.PlacerType and with the
        /// "selected_placer_mode" payload.
        /// </summary>
        public string PlacerType;

        public Transform CachedTransform { get; private set; }
        public UniqueIdComponent UniqueIdComponent { get; private set; }
        public RoomController ParentRoom { get; private set; }

        private InteriorPlacerItemPlacedController _placedController;

        /// <summary>
        /// Passed to the placed controller as its free flag, so a placement done for work sells for
        /// 0.
        /// </summary>
        private bool _placedItemForWork;
        private Collider _cachedCollider;

        private InteriorPlacerSaveModel _saveModel;

        private void Awake()
        {
            CachedTransform = transform;

            UniqueIdComponent = GetComponent<UniqueIdComponent>();
            // A Collider must be present on this object, because InitializeMainData and the
            // enable/disable methods use it without a null check.
            _cachedCollider = GetComponent<Collider>();
        }
        
        public void Initialize()
        {
            _placedController = null;
            _placedItemForWork = false;
            
            InitializeMainData();
        }
        
        public void RestoreFromSaveModel(InteriorPlacerSaveModel saveModel)
        {
            _saveModel = saveModel;
            
            // Spawns the saved item without publishing events. If the lookup yields
            // ItemBase.ItemBaseNull, PlaceItemHere returns and the spot stays empty.
            PlaceItemHere(ItemBasePool.Instance.GetItem(_saveModel.PlacedItemName), _saveModel.PlacedItemForWork, false);
            InitializeMainData();
        }
        
        private void InitializeMainData()
        {
            _cachedCollider.isTrigger = true;
            
            SubscribeToTopics();
            DisablePlacer();
        }

        /// <summary>
        /// The model is created once and keeps the UniqueId read at that moment. The item name and
        /// work flag are refreshed on every call, and "ItemBaseNull" is written when the spot is
        /// empty.
        /// </summary>
        public InteriorPlacerSaveModel GetSaveModel()
        {
            if (_saveModel == null)
            {
                _saveModel = new InteriorPlacerSaveModel();
                _saveModel.PlacerUniqueId = UniqueIdComponent.UniqueId;
            }

            _saveModel.PlacedItemName = _placedController != null ? _placedController.GetMainItem().Names[0] : "ItemBaseNull";
            _saveModel.PlacedItemForWork = _placedItemForWork;
            
            return _saveModel;
        }

        public void ManualDestory()
        {
            UnsubscribeFromTopics();
        }
        
        public bool IsPlacerForItem(ItemBase item)
        {
            // False for the null item or an item whose placer properties are not initialised,
            // before the type strings are compared.
            return item != ItemBase.ItemBaseNull && item.PlacerProperties.Initialized && item.PlacerProperties.PlacerType == PlacerType;
        }

        public void PlaceItemHere(ItemBase item, bool isItemPlacedForWork, bool notifyManager)
        {
            if (item == ItemBase.ItemBaseNull)
                return;

            // The item is parented to this placer at local zero position and rotation, so it takes
            // the placer's pose.
            var gameObject = AssetResourcesManager.InstantiateFromReference(item.PrefabsProperties.Prefab, this.gameObject, false);
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localEulerAngles = Vector3.zero;

            _placedItemForWork = isItemPlacedForWork;
            
            _placedController = gameObject.GetComponent<InteriorPlacerItemPlacedController>();
            
            _placedController.Initialize(this, item, _placedItemForWork);

            // Restoring from a save passes false, so loading does not raise placement or room
            // events.
            if (notifyManager)
            {
                EventBus.Instance.Publish(Topic.InteriorPlacerUpdateEvents, new BaseEventBusMessage(Topic.InteriorPlacerUpdateEvents, "placed_object", item));
                if (ParentRoom != null)
                {
                    EventBus.Instance.Publish(Topic.HouseEvents, new BaseEventBusMessage(Topic.HouseEvents, "ItemPlacedInRoom", ParentRoom.UniqueId));
                }
            }

            // Once filled, the spot stops being clickable until a later "selected_placer_mode"
            // finds it free again.
            DisablePlacer();
        }

        public bool IsFree()
        {
            return _placedController == null;
        }

        public void SetParentRoom(RoomController parentRoomController)
        {
            ParentRoom = parentRoomController;
        }
        
        public ItemBase GetPlacedItem()
        {
            return _placedController != null ? _placedController.GetMainItem() : ItemBase.ItemBaseNull;
        }

        #region IEventBusController
        public void ReceiveMessage(BaseEventBusMessage baseMessage)
        {
            if (baseMessage.MessageType == Topic.InteriorPlacerUpdateEvents)
            {
                if (baseMessage.MessageName == "selected_placer_mode")
                {
                    var placerType = (string)baseMessage.CustomData;

                    // Only empty placers of the selected type become clickable;
                    // "deselected_placer_mode" disables every placer regardless of type.
                    if (placerType == PlacerType && IsFree())
                    {
                        EnablePlacer();
                    }
                }
                else if (baseMessage.MessageName == "deselected_placer_mode")
                {
                    DisablePlacer();
                }
                else if (baseMessage.MessageName == "removed_object")
                {
                    var removedPlacedController = (InteriorPlacerItemPlacedController)baseMessage.CustomData;

                    // Clearing the reference makes IsFree true again; the selling controller
                    // destroys its own object.
                    if (_placedController != null && _placedController == removedPlacedController)
                    {
                        _placedController = null;
                    }
                }
            }
        }
        #endregion

        #region InteriorPlacerRegion

        private void SubscribeToTopics()
        {
            EventBus.Instance.Subscribe(Topic.InteriorPlacerUpdateEvents, this);
        }
        private void UnsubscribeFromTopics()
        {
            EventBus.Instance.Unsubscribe(Topic.InteriorPlacerUpdateEvents, this);
        }
        
        private void EnablePlacer()
        {
            _cachedCollider.enabled = true;
        }

        private void DisablePlacer()
        {
            _cachedCollider.enabled = false;
        }
        
        #endregion
    }
}
