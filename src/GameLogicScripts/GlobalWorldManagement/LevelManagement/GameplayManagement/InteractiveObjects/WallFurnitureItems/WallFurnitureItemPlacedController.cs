/*
 * A placed wall-furniture item that can be saved, moved and sold. Initialize or
 * RestoreFromSaveModel must run first, because both cache the transform the other methods rely on
 * and record the shared materials. StartInteract resets a one-second hold, Interact reports its
 * progress, and FinishInteract enters move mode: the item changes layer, turns green and publishes
 * MoveWallFurniture. PlaceAt sets the new pose, publishes Moved and leaves move mode; Sell
 * publishes Removed and ItemRemoved, then destroys the object.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
using GameLogicScripts.GameDataManagement.EventBusMessages;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WallFurnitureItems
{
    public class WallFurnitureItemPlacedController : MonoBehaviour, IBaseWorldInteractiveObject, ISaleObject
    {
        private const float MoveInteractTime = 1.0f;

        public MaterialLink[] MaterialsToColor;

        private readonly Color _movedTemplateColor = Color.green;

        private Transform _cachedTransform;
        private WallFurniturePlacedSaveModel _saveModel;

        private float _interactTime;
        private bool _isMovingNow;

        private bool _isFree;

        /// <summary>
        /// Returns 1 while the item is being moved and 2 otherwise.
        /// </summary>
        public int InteractiveType
        {
            get { return _isMovingNow ? 1 : 2; }
        }

        public ItemBase MainItem { get; private set; }
        public RoomController ParentRoomController { get; set; }

        public int Price
        {
            get { return GetCurrentPrice(); }
        }

        /// <summary>
        /// Sets item and room before InitializeMainData; the free flag then decides whether Price
        /// is zero.
        /// </summary>
        public virtual void Initialize(ItemBase mainItem, bool isFree, RoomController parentRoomController)
        {
            MainItem = mainItem;
            ParentRoomController = parentRoomController;

            InitializeMainData();

            _isFree = isFree;
        }

        public virtual void RestoreFromSaveModel(WallFurniturePlacedSaveModel saveModel, RoomController parentRoomController)
        {
            _saveModel = saveModel;
            MainItem = _saveModel.Item;
            ParentRoomController = parentRoomController;

            InitializeMainData();

            _isFree = _saveModel.IsFree;
            _cachedTransform.position = _saveModel.Position;
            _cachedTransform.eulerAngles = _saveModel.Rotation;
        }
        
        private void InitializeMainData()
        {
            _cachedTransform = transform;

            for (int i = 0, count = MaterialsToColor.Length; i < count; i++)
            {
                MaterialsToColor[i].SaveSharedMaterial();
            }
        }

        public Transform GetCachedTransform()
        {
            return _cachedTransform;
        }

        /// <summary>
        /// Reuses the loaded or earlier save model, otherwise creates one with the current item,
        /// then refreshes pose, free flag and room id (empty when there is no room).
        /// </summary>
        public virtual WallFurniturePlacedSaveModel GetSaveModel()
        {
            if (_saveModel == null)
            {
                _saveModel = new WallFurniturePlacedSaveModel { Item = MainItem};
            }

            _saveModel.IsFree = _isFree;
            _saveModel.ParentRoomId = ParentRoomController != null ? ParentRoomController.UniqueId : string.Empty;
            _saveModel.Position = _cachedTransform.position;
            _saveModel.Rotation = _cachedTransform.eulerAngles;

            return _saveModel;
        }

        public string GetHint(int interactionType)
        {
            return "ui-hint_move_item";
        }

        public void StartInteract(float coefficient = 1f, int interactiveType = 0, ItemBase data = null)
        {
            _interactTime = MoveInteractTime;
        }

        public void FinishInteract()
        {
            _isMovingNow = true;
            // Moves the object and its children to layer 2; CancelMove returns them to layer 0.
            NGUITools.SetLayer(gameObject, 2);

            SetMaterialColor(_movedTemplateColor);

            EventBus.Instance.Publish(Topic.CustomItemControllerEvents,
                new BaseEventBusMessage(Topic.CustomItemControllerEvents, "MoveWallFurniture", this));
        }

        public void CancelInteract()
        {
            
        }

        public float Interact(float deltaTime)
        {
            _interactTime -= deltaTime;
            // Progress rises from 0: with the timer at 1.0 and a 0.25 s delta, it returns 0.25. It
            // isn't clamped, so calls past one second return more than 1.
            return 1.0f - _interactTime / MoveInteractTime;
        }

        /// <summary>
        /// Acts only in move mode, restoring layer 0 and the shared materials to undo the green
        /// tint.
        /// </summary>
        public void CancelMove()
        {
            if (_isMovingNow)
            {
                _isMovingNow = false;
                NGUITools.SetLayer(gameObject, 0);
                
                for (int i = 0, count = MaterialsToColor.Length; i < count; i++)
                {
                    MaterialsToColor[i].ResetToSharedMaterial();
                }
            }
        }

        public void PlaceAt(Vector3 position, Vector3 eulerAngles)
        {
            _cachedTransform.position = position;
            _cachedTransform.eulerAngles = eulerAngles;

            EventBus.Instance.Publish(Topic.WallFurnitureUpdateEvents,
                new WallFurnitureUpdateMessage(this, WallFurnitureUpdateType.Moved));

            CancelMove();
        }

        /// <summary>
        /// Reads the room id before publishing and destroying the object; it always returns true.
        /// </summary>
        public bool Sell()
        {
            string id = ParentRoomController != null ? ParentRoomController.UniqueId : string.Empty;
            EventBus.Instance.Publish(Topic.WallFurnitureUpdateEvents,
                new WallFurnitureUpdateMessage(this, WallFurnitureUpdateType.Removed));
            EventBus.Instance.Publish(Topic.HouseEvents, new BaseEventBusMessage(Topic.HouseEvents, "ItemRemoved", id));

            Destroy(gameObject);
            return true;
        }

        private void SetMaterialColor(Color color)
        {
            for (int i = 0, count = MaterialsToColor.Length; i < count; i++)
            {
                MaterialsToColor[i].GetInstanceMaterial().color = color;
            }
        }

        private int GetCurrentPrice()
        {
            // Resale is 80% of the shop price, rounded: 125 gives 100. Free items and the null
            // item give 0.
            return !_isFree && MainItem != ItemBase.ItemBaseNull ? Mathf.RoundToInt(MainItem.BaseProperties.ShopPrice.Value * 0.8f) : 0;
        }
    }
}
