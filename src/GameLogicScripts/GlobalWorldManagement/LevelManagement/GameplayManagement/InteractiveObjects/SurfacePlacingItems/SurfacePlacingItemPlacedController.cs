/*
 * Base for items placed freely on surfaces. As a world interactive its default interaction is a
 * one-second hold that puts the item into moving mode, and as a sale object it is priced at 80% of
 * the shop price unless it is free. Initialize or RestoreFromSaveModel must run first, since both
 * cache the transform and the original shared materials. FinishInteract switches to moving mode
 * and publishes a request for another controller to move the item; PlaceAt or CancelMove end that
 * mode and restore layer 0 and the shared materials. Moves and sales are announced on the event
 * bus, and GetSaveModel records position, rotation, room and the free flag.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
using GameLogicScripts.GameDataManagement.EventBusMessages;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.SurfacePlacingItems
{
    public class SurfacePlacingItemPlacedController : MonoBehaviour, IBaseWorldInteractiveObject, ISaleObject
    {
        [Space]
        [Header("SurfacePlacingItem")]
        public MaterialLink[] MaterialsToColor;
        
        public ItemBase MainItem { get; private set; }
        public RoomController ParentRoomController { get; set; }
        /// <summary>
        /// True between FinishInteract and CancelMove; subclasses read it to offer only pick-up.
        /// </summary>
        protected bool IsMovingNow;

        private Transform _cachedTransform;
        private SurfacePlacingItemPlacedSaveModel _saveModel;
        private float _interactTime;
        /// <summary>
        /// Free items sell for 0.
        /// </summary>
        private bool _isFree;
        private const float MoveInteractTime = 1;
        private readonly Color _movedTemplateColor = Color.green;

        #region IBaseWorldInteractiveObject

        public virtual int InteractiveType
        {
            get
            {
                return IsMovingNow ? InteractivesTypes.PickUp : InteractivesTypes.SurfacePlacingItemSetTake;
            }
        }

        #endregion

        #region ISaleObject

        public int Price
        {
            get
            {
                return GetCurrentPrice();
            }
        }

        #endregion

        public virtual void Initialize(ItemBase mainItem, bool isFree, RoomController parentRoomController)
        {
            MainItem = mainItem;
            ParentRoomController = parentRoomController;
            
            InitializeMainData();

            _isFree = isFree;
        }

        public virtual void RestoreFromSaveModel(SurfacePlacingItemPlacedSaveModel saveModel, RoomController parentRoomController)
        {
            _saveModel = saveModel;

            MainItem = _saveModel.Item;
            ParentRoomController = parentRoomController;
            
            // Must run before the transform is set below, because it caches the transform used
            // there.
            InitializeMainData();

            _isFree = _saveModel.IsFree;

            _cachedTransform.position = _saveModel.Position;
            _cachedTransform.eulerAngles = _saveModel.Rotation;
        }

        private void InitializeMainData()
        {
            // Caches the transform and records each link's shared material so CancelMove can
            // return to it.
            _cachedTransform = transform;
            
            for (int i = 0; i < MaterialsToColor.Length; i++)
            {
                MaterialsToColor[i].SaveSharedMaterial();
            }
        }

        public Transform GetCachedTransform()
        {
            return _cachedTransform;
        }

        #region SaveStuff

        public virtual SurfacePlacingItemPlacedSaveModel GetSaveModel()
        {
            // Created on first use and bound to MainItem once; after a restore the restored model
            // is reused and keeps its item.
            if (_saveModel == null)
            {
                _saveModel = new SurfacePlacingItemPlacedSaveModel();
                _saveModel.Item = MainItem;
            }

            _saveModel.IsFree = _isFree;
            // The room is stored by id, or as an empty string when the item has no room.
            _saveModel.ParentRoomId = ParentRoomController != null ? ParentRoomController.UniqueId : string.Empty;
            _saveModel.Position = _cachedTransform.position;
            _saveModel.Rotation = _cachedTransform.eulerAngles;

            return _saveModel;
        }
        
        #endregion
        
        public virtual string GetHint(int interactionType)
        {
            return "ui-hint_move_item";
        }

        public virtual void StartInteract(float coefficient = 1, int interactiveType = 0, ItemBase data = null)
        {
            // Restarts the move hold at MoveInteractTime.
            _interactTime = MoveInteractTime;
        }
        
        public virtual void FinishInteract()
        {
            IsMovingNow = true;

            // Layer 2 is Unity's built-in Ignore Raycast layer; CancelMove returns the object to
            // layer 0, Default.
            NGUITools.SetLayer(gameObject, 2);
            SetMaterialColor(_movedTemplateColor);

            // Hands the item to whichever subscriber handles moving surface-placing items.
            EventBus.Instance.Publish(Topic.CustomItemControllerEvents,
                new BaseEventBusMessage(Topic.CustomItemControllerEvents, "MoveSurfacePlacingItem", this));
        }

        public virtual void CancelInteract()
        {
        }

        public virtual float Interact(float deltaTime)
        {
            _interactTime -= deltaTime;
            // Progress over the one-second hold; e.g. after 0.25 s it returns 0.25.
            return 1 - _interactTime / MoveInteractTime;
        }

        public void CancelMove()
        {
            // Has no effect unless the item is moving.
            if (IsMovingNow)
            {
                IsMovingNow = false;
                
                NGUITools.SetLayer(gameObject, 0);
                
                for (int i = 0; i < MaterialsToColor.Length; i++)
                {
                    MaterialsToColor[i].ResetToSharedMaterial();
                }
            }
        }

        public void PlaceAt(Vector3 position, Vector3 eulerAngles)
        {
            _cachedTransform.position = position;
            _cachedTransform.eulerAngles = eulerAngles;

            EventBus.Instance.Publish(Topic.SurfacePlacingUpdateEvents, new SurfacePlacingUpdateMessage(this, SurfacePlacingeUpdateType.Moved));
            
            // Ends moving mode only after the new position has been announced.
            CancelMove();
        }

        public bool Sell()
        {
            string parentRoomId = ParentRoomController != null ? ParentRoomController.UniqueId : string.Empty;
            // Publishes the removal before destruction, then a house event carrying the room id or
            // an empty string.
            EventBus.Instance.Publish(Topic.SurfacePlacingUpdateEvents, new SurfacePlacingUpdateMessage(this, SurfacePlacingeUpdateType.Removed));
            EventBus.Instance.Publish(Topic.HouseEvents, new BaseEventBusMessage(Topic.HouseEvents, "ItemRemoved", parentRoomId));
            
            Destroy(gameObject);

            // Always reports success.
            return true;
        }

        private void SetMaterialColor(Color color)
        {
            for (int i = 0; i < MaterialsToColor.Length; i++)
            {
                MaterialsToColor[i].GetInstanceMaterial().color = color;
            }
        }

        private int GetCurrentPrice()
        {
            if(!_isFree && MainItem != ItemBase.ItemBaseNull)
            {
                // Resale is 80% of the shop price, rounded; e.g. 125 gives 100 and 99 gives 79.
                return Mathf.RoundToInt(MainItem.BaseProperties.ShopPrice.Value * 0.8f);
            }
            
            return 0;
        }
    }
}
