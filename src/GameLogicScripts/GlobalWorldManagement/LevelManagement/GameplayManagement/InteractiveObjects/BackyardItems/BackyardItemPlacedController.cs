/*
 * Controls a backyard item already placed in the world, which can be picked up for moving, put
 * down again, sold or saved. Holding the interaction fills a one-second timer through
 * StartInteract and Interact. FinishInteract then puts the item in move mode, tinted green on
 * layer 2, and announces it on the event bus; PlaceAt or CancelMove ends that mode. Initialize or
 * RestoreFromSaveModel must run first, since they cache the transform, layer and shared materials
 * the later calls rely on.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using UnityEngine;
using GameLogicScripts.GameDataManagement.CommonGameUi.UiHelpScripts;
using DG.Tweening;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects.SurfaceManagement;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.BackyardItems
{
    public class BackyardItemPlacedController : MonoBehaviour, IBaseWorldInteractiveObject, ISaleObject
    {
        #region Public Variables

        public MaterialLink[] MaterialsToColor;

        #endregion
        
        #region Private Variables

        private Transform _cachedTransform;

        private BackyardItemPlacedSaveModel _saveModel;

        private float _interactTime;

        private const float MoveInteractTime = 1f;

        private readonly Color _movedTemplateColor = Color.green;
        
        private bool _isMovingNow;

        private bool _isFree;

        private int _defaultLayer;

        #endregion
        
        #region Interface Variables

        /// <summary>
        /// The item reports itself as active only while it is being moved.
        /// </summary>
        public int InteractiveType => _isMovingNow ? (int)InteractiveModels.Active : (int)InteractiveModels.Passive;
        public int Price => GetCurrentPrice();

        public ItemBase MainItem { get; private set; }

        #endregion

        /// <summary>
        /// True only for a real item whose backyard properties are initialized and flag it as a
        /// ground surface.
        /// </summary>
        public bool GroundSurface => !ReferenceEquals(MainItem, ItemBase.ItemBaseNull) && MainItem.BackyardProperties.Initialized &&
                                     MainItem.BackyardProperties.IsGroundSurface;

        public void Initialize(ItemBase mainItem, bool isFree)
        {
            MainItem = mainItem;
            InitializeMainData();
            _isFree = isFree;
        }

        public void RestoreFromSaveModel(BackyardItemPlacedSaveModel saveModel)
        {
            _saveModel = saveModel;
            MainItem = _saveModel.Item;
            InitializeMainData();
            _isFree = _saveModel.IsFree;
            // The position is applied after InitializeMainData, which fills _cachedTransform.
            _cachedTransform.position = _saveModel.Position;
            _cachedTransform.eulerAngles = _saveModel.Rotation;
        }

        private void InitializeMainData()
        {
            // CancelMove puts this layer back after move mode.
            _defaultLayer = gameObject.layer;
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

        /// <summary>
        /// Item is set only when the model is first made, so a restored model keeps its item; the
        /// free flag and pose are refreshed on each call.
        /// </summary>
        public BackyardItemPlacedSaveModel GetSaveModel()
        {
            if (_saveModel == null)
            {
                _saveModel = new BackyardItemPlacedSaveModel();
                _saveModel.Item = MainItem;
            }
            _saveModel.IsFree = _isFree;
            _saveModel.Position = _cachedTransform.position;
            _saveModel.Rotation = _cachedTransform.eulerAngles;
            return _saveModel;
        }

        public string GetHint(int interactionType)
        {
            return "ui-hint_move_item";
        }

        public void StartInteract(float coefficient = 1, int interactiveType = 0, ItemBase data = null)
        {
            _interactTime = MoveInteractTime;
        }

        public void FinishInteract()
        {
            _isMovingNow = true;
            // Layer 2 is Unity's Ignore Raycast layer, so default-mask raycasts pass through the
            // item while it is carried.
            NGUITools.SetLayer(gameObject, 2);
            SetMaterialColor(_movedTemplateColor);
            EventBus.Instance.Publish(Topic.CustomItemControllerEvents, new BaseEventBusMessage(Topic.CustomItemControllerEvents, "MoveBackyardItem", this));
        }

        public void CancelInteract()
        {
        }

        /// <summary>
        /// Returns progress from 0 to 1 over MoveInteractTime: after 0.25 s in total it returns 1 -
        /// 0.75 / 1 = 0.25. It keeps rising past 1 if called after the second is up.
        /// </summary>
        public float Interact(float deltaTime)
        {
            _interactTime -= deltaTime;
            return 1 - _interactTime / MoveInteractTime;
        }

        /// <summary>
        /// Does nothing outside move mode, so PlaceAt can call it in any state.
        /// </summary>
        public void CancelMove()
        {
            if (_isMovingNow)
            {
                _isMovingNow = false;
                NGUITools.SetLayer(gameObject, _defaultLayer);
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
            // Listeners get the new pose before move mode ends.
            EventBus.Instance.Publish(Topic.BackyardItemUpdateEvents, new BaseEventBusMessage(Topic.BackyardItemUpdateEvents, "ItemMoved", this));
            CancelMove();
        }

        public bool Sell()
        {
            EventBus.Instance.Publish(Topic.BackyardItemUpdateEvents, new BaseEventBusMessage(Topic.BackyardItemUpdateEvents, "ItemRemoved", this));
            // Destroy takes effect only at the end of the frame, so deactivating first hides the
            // item at once.
            gameObject.SetActive(false);
            Destroy(gameObject);
            return true;
        }

        #region Service Methods

        private void SetMaterialColor(Color color)
        {
            for (int i = 0; i < MaterialsToColor.Length; i++)
            {
                MaterialsToColor[i].GetInstanceMaterial().color = color;
            }
        }

        /// <summary>
        /// Resale is 80% of the shop price, rounded to the nearest integer, so 13 becomes 10; free
        /// items and the null item sell for 0.
        /// </summary>
        private int GetCurrentPrice()
        {
            if (!_isFree && !ReferenceEquals(MainItem, ItemBase.ItemBaseNull))
            {
                return Mathf.RoundToInt(MainItem.BaseProperties.ShopPrice.Value * 0.8f);
            }
            
            return 0;
        }

        #endregion
    }

    public class BackyardItemPlacedSaveModel
    {
        public ItemBase Item;

        public bool IsFree;

        public Vector3 Position;

        public Vector3 Rotation;

        /// <summary>
        /// The item is resolved by name through ItemBasePool, and GetSerializedJson writes the
        /// first of the item's names under the same key.
        /// </summary>
        public BackyardItemPlacedSaveModel(JSONObject saveData = null)
        {
            if (saveData != null)
            {
                Item = ItemBasePool.Instance.GetItem(MyJsonHelper.GetStringField(saveData, "item_name"));
                IsFree = MyJsonHelper.GetBoolField(saveData, "is_free");
                Position = MyJsonHelper.GetVector3Field(saveData, "position");
                Rotation = MyJsonHelper.GetVector3Field(saveData, "rotation");
            }
        }

        public JSONObject GetSerializedJson()
        {
            var data = new JSONObject();
            data.AddField("item_name", Item.Names[0]);
            data.AddField("is_free", IsFree);
            MyJsonHelper.AddVector3(data, Position, "position");
            MyJsonHelper.AddVector3(data, Rotation, "rotation");
            return data;
        }
    }
}
