/*
 * Controls one placed piece of furniture. It starts either from fresh data via Initialize or from
 * a save model via RestoreFromSaveModel, and both paths cache the transform and record the shared
 * materials. Interact reports progress over a one-second hold, and FinishInteract then tints the
 * item green and publishes a move request. PlaceAt moves it, announces the move and leaves move
 * mode through CancelMove. GetSaveModel snapshots its current state, and Sell announces the
 * removal and destroys the object.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using GameLogicScripts.GameDataManagement.EventBusMessages;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.FurnitureItems
{
    /// <summary>
    /// Class that handles with any placed item by user
    /// </summary>
    public class FurnitureItemPlacedController : MonoBehaviour, IBaseWorldInteractiveObject, ISaleObject
    {
        /// <summary>
        /// Tint applied to the instance materials while the item is being moved.
        /// </summary>
        private readonly Color _movedTemplateColor = Color.green;

        private Transform _cachedTransform;

        /// <summary>
        /// Set on restore or on the first save, then refreshed in place by each GetSaveModel call.
        /// </summary>
        private FurnitureItemPlacedSaveModel _saveModel;

        private float _interactTime;

        /// <summary>
        /// True between FinishInteract and CancelMove; it switches InteractiveType and controls
        /// whether CancelMove resets anything.
        /// </summary>
        private bool _isMovingNow;
        
        /// <summary>
        /// Free items sell for 0.
        /// </summary>
        private bool _isFree;
        
        private const float MoveInteractTime = 1f;
        
        public ItemBase MainItem { get; private set; }
        public RoomController ParentRoomController { get; set; }

        public MaterialLink[] MaterialsToColor;
        
        #region ISaleObject
        
        public int Price => GetCurrentPrice();
        
        #endregion
        
        /// <summary>
        /// Used when the item is first placed; no save model exists yet, so the first GetSaveModel
        /// call creates one.
        /// </summary>
        public void Initialize(ItemBase mainItem, bool isFree, RoomController parentRoomController)
        {
            MainItem = mainItem;
            ParentRoomController = parentRoomController;

            // Must run before any method that uses _cachedTransform, such as GetSaveModel, PlaceAt
            // or GetCachedTransform.
            InitializeMainData();

            _isFree = isFree;
        }

        public void RestoreFromSaveModel(FurnitureItemPlacedSaveModel saveModel, RoomController parentRoomController)
        {
            _saveModel = saveModel;
            // The item comes from the save model, not from the caller.
            MainItem = _saveModel.Item;
            ParentRoomController = parentRoomController;
            InitializeMainData();

            _isFree = _saveModel.IsFree;
            // Uses world-space position and Euler angles, matching what GetSaveModel writes.
            _cachedTransform.position = _saveModel.Position;
            _cachedTransform.eulerAngles = _saveModel.Rotation;
        }

        private void InitializeMainData()
        {
            _cachedTransform = transform;

            // Each link records its shared material so that CancelMove can return to it after the
            // green tint.
            for (int i = 0; i < MaterialsToColor.Length; i++)
            {
                MaterialsToColor[i].SaveSharedMaterial();
            }
        }

        public Transform GetCachedTransform()
        {
            return _cachedTransform;
        }
        
        public FurnitureItemPlacedSaveModel GetSaveModel()
        {
            // Item is set only when the model is first created; later calls refresh only the state
            // below.
            if (_saveModel == null)
            {
                _saveModel = new FurnitureItemPlacedSaveModel();
                _saveModel.Item = MainItem;
            }

            _saveModel.IsFree = _isFree;
            // An empty string marks an item with no room.
            _saveModel.ParentRoomId = ParentRoomController != null ? ParentRoomController.UniqueId : string.Empty;
            _saveModel.Position = _cachedTransform.position;
            _saveModel.Rotation = _cachedTransform.eulerAngles;
            
            return _saveModel;
        }

        #region IBaseWorldInteractiveObject

        public int InteractiveType => !_isMovingNow ? 2 : 1;
        
        public string GetHint(int interactionType)
        {
            return "ui-hint_move_item";
        }
        
        public void StartInteract(float coefficient = 1f, int interactiveType = 0, ItemBase data = null)
        {
            // Restarts the one-second countdown that Interact runs down.
            _interactTime = MoveInteractTime;
        }
        
        public void FinishInteract()
        {
            _isMovingNow = true;
            
            // Puts the object on layer 2 while it is being moved; CancelMove puts it back on layer
            // 0.
            NGUITools.SetLayer(gameObject, 2);
            SetMaterialColor(_movedTemplateColor);
            
            // Publishes the move request with this controller as its payload.
            EventBus.Instance.Publish(Topic.CustomItemControllerEvents,
                new BaseEventBusMessage(Topic.CustomItemControllerEvents, "MoveFurniture", this));
        }
        
        public void CancelInteract()
        {
        }

        public float Interact(float deltaTime)
        {
            _interactTime -= deltaTime;

            // Returns the fraction of the hold completed. For example, after 0.4 s of a 1 s hold,
            // the remaining 0.6 gives 1 - 0.6 = 0.4.
            return 1f - _interactTime / MoveInteractTime;
        }
        
        public void CancelMove()
        {
            // Has no effect outside move mode, so repeated calls change nothing.
            if (_isMovingNow)
            {
                _isMovingNow = false;
                
                NGUITools.SetLayer(gameObject, 0);

                for (int i = 0; i < MaterialsToColor.Length; i++)
                {
                    // Removes the green tint by going back to the materials recorded in
                    // InitializeMainData.
                    MaterialsToColor[i].ResetToSharedMaterial();
                }
            }
        }
        
        public void PlaceAt(Vector3 position, Vector3 eulerAngles)
        {
            _cachedTransform.position = position;
            _cachedTransform.eulerAngles = eulerAngles;

            // The move is announced before the item leaves move mode.
            EventBus.Instance.Publish(Topic.FurnitureUpdateEvents, new FurnitureUpdateMessage(this, FurnitureUpdateType.Moved));
            
            CancelMove();
        }

        public bool Sell()
        {
            // The room id is read before the object is destroyed, and an empty string is sent when
            // the item has no room.
            string parentRoomId = ParentRoomController != null ? ParentRoomController.UniqueId : string.Empty;

            EventBus.Instance.Publish(Topic.FurnitureUpdateEvents, new FurnitureUpdateMessage(this, FurnitureUpdateType.Removed));
            EventBus.Instance.Publish(Topic.HouseEvents, 
                  new BaseEventBusMessage(Topic.HouseEvents, "ItemRemoved", parentRoomId));
            
            Destroy(gameObject);
            // Always reports success.
            return true;
        }
        #endregion

        private void SetMaterialColor(Color color)
        {
            for (int i = 0; i < MaterialsToColor.Length; i++)
            {
                // Colors each link's instance material; CancelMove reverts them with
                // ResetToSharedMaterial.
                MaterialsToColor[i].GetInstanceMaterial().color = color;
            }
        }
        
        private int GetCurrentPrice()
        {
            if (!_isFree && MainItem != ItemBase.ItemBaseNull)
            {
                // The resale price is 80% of the shop price, rounded to the nearest integer. For
                // example, 125 gives 100, and 99 gives 79.2, which rounds to 79. Free items and
                // ItemBaseNull give 0.
                return Mathf.RoundToInt(MainItem.BaseProperties.ShopPrice.Value * 0.8f);
            }

            return 0;
        }
    }
}
