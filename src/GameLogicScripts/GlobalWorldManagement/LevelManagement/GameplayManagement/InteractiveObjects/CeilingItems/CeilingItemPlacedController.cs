/*
 * Represents a ceiling item after it has been placed. A one-second hold through the interaction
 * methods switches it into move mode, where it moves to layer 2, turns green and publishes a
 * MoveCeilingItem event. PlaceAt or CancelMove ends move mode by restoring layer 0 and its shared
 * materials, and Sell announces the removal and destroys the object. The save model turns the
 * item, free flag, room id and pose into JSON and back. Initialize or RestoreFromSaveModel must
 * run first, because they cache the transform that the other members use.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions.WorkWithFiles;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using CoreScripts.SoundManagement;
using GameLogicScripts.GameDataManagement.EventBusMessages;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.CeilingItems
{
    public class CeilingItemPlacedController : MonoBehaviour, IBaseWorldInteractiveObject, ISaleObject
    {
        public MaterialLink[] MaterialsToColor;

        protected bool IsMovingNow;

        /// <summary>
        /// Reports 2 while the item is resting and 1 while it is being moved.
        /// </summary>
        public int InteractiveType => !IsMovingNow ? 2 : 1;

        public int Price => GetCurrentPrice();

        private readonly Color _movedTemplateColor = Color.green;

        private Transform _cachedTransform;

        private CeilingItemPlacedSaveModel _saveModel;

        private float _interactTime;

        private bool _isFree;

        private const float MoveInteractTime = 1f;

        public ItemBase MainItem { get; private set; }

        public RoomController ParentRoomController { get; set; }

        public virtual void Initialize(ItemBase mainItem, bool isFree, RoomController parentRoomController)
        {
            MainItem = mainItem;
            ParentRoomController = parentRoomController;
            InitializeMainData();
            _isFree = isFree;
        }

        public virtual void RestoreFromSaveModel(CeilingItemPlacedSaveModel saveModel, RoomController parentRoomController)
        {
            _saveModel = saveModel;
            MainItem = _saveModel.Item;
            ParentRoomController = parentRoomController;
            InitializeMainData();

            _isFree = _saveModel.IsFree;

            // The saved pose overrides wherever the prefab was spawned.
            _cachedTransform.position = _saveModel.Position;
            _cachedTransform.eulerAngles = _saveModel.Rotation;
        }

        private void InitializeMainData()
        {
            _cachedTransform = transform;
            for (var i = 0; i < MaterialsToColor.Length; i++)
            {
                // Stores each link's shared material so CancelMove can return to it after the
                // green tint.
                MaterialsToColor[i].SaveSharedMaterial();
            }
        }

        public Transform GetCachedTransform()
        {
            return _cachedTransform;
        }

        public virtual CeilingItemPlacedSaveModel GetSaveModel()
        {
            // The restored or first-built model is reused and only refreshed here, so its Item is
            // fixed when the model is created.
            if (_saveModel == null)
            {
                _saveModel = new CeilingItemPlacedSaveModel {Item = MainItem};
            }

            _saveModel.IsFree = _isFree;
            // An item with no room saves an empty id.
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
            // The arguments are ignored; each interaction restarts the one-second countdown.
            _interactTime = MoveInteractTime;
        }

        public void FinishInteract()
        {
            IsMovingNow = true;
            // The template's raycast and overlap box both exclude layer 2, so the item being moved
            // neither catches the ray nor blocks its own new spot.
            NGUITools.SetLayer(gameObject, 2);
            SetMaterialColor(_movedTemplateColor);
            EventBus.Instance.Publish(Topic.CustomItemControllerEvents,
                new BaseEventBusMessage(Topic.CustomItemControllerEvents, "MoveCeilingItem", this));
        }

        public void CancelInteract()
        {
            //empty
        }

        public float Interact(float deltaTime)
        {
            _interactTime -= deltaTime;
            // Progress from 0 to 1 over one second of accumulated deltas, e.g. 0.25 after 0.25 s;
            // it goes past 1 if called after the time is up.
            return 1f - _interactTime / MoveInteractTime;
        }

        public void CancelMove()
        {
            // Acts only in move mode, so repeated calls do nothing.
            if (IsMovingNow)
            {
                IsMovingNow = false;
                NGUITools.SetLayer(gameObject, 0);
                for (var i = 0; i < MaterialsToColor.Length; i++)
                {
                    MaterialsToColor[i].ResetToSharedMaterial();
                }
            }
        }

        public void PlaceAt(Vector3 position, Vector3 eulerAngles)
        {
            _cachedTransform.position = position;
            _cachedTransform.eulerAngles = eulerAngles;
            // Moved is published before CancelMove resets the layer and materials.
            EventBus.Instance.Publish(Topic.CeilingItemUpdateEvents,
                new CeilingItemUpdateMessage(this, CeilingItemUpdateType.Moved));
            CancelMove();
        }

        public bool Sell()
        {
            // The room id is read first; Unity destroys the object at the end of the frame, so it
            // still exists while both events are published.
            var parentRoomId = ParentRoomController != null ? ParentRoomController.UniqueId : string.Empty;
            EventBus.Instance.Publish(Topic.CeilingItemUpdateEvents, new CeilingItemUpdateMessage(this, CeilingItemUpdateType.Removed));
            EventBus.Instance.Publish(Topic.HouseEvents,
                new BaseEventBusMessage(Topic.HouseEvents, "ItemRemoved", parentRoomId));
            Destroy(gameObject);
            // Always reports success.
            return true;
        }

        private void SetMaterialColor(Color color)
        {
            for (var i = 0; i < MaterialsToColor.Length; i++)
            {
                MaterialsToColor[i].GetInstanceMaterial().color = color;
            }
        }

        private int GetCurrentPrice()
        {
            // Resale value is 80% of the shop price, rounded: 125 gives 100 and 13 gives 10. A
            // free item or no item gives 0.
            return !_isFree && MainItem != ItemBase.ItemBaseNull ? Mathf.RoundToInt(MainItem.BaseProperties.ShopPrice.Value * 0.8f) : 0;
        }
    }

    public class CeilingItemPlacedSaveModel
    {
        public ItemBase Item;

        public bool IsFree;

        public string ParentRoomId;

        public Vector3 Position;

        public Vector3 Rotation;
        
        public CeilingItemPlacedSaveModel(JSONObject saveData = null)
        {
            if (saveData != null)
            {
                // Each field falls back to a default when missing; the item is looked up in the
                // pool by the name that GetSerializedJson writes.
                Item = ItemBasePool.Instance.GetItem(MyJsonHelper.GetStringField(saveData, "item_name", string.Empty));
                IsFree = MyJsonHelper.GetBoolField(saveData, "is_free", false);
                ParentRoomId = MyJsonHelper.GetStringField(saveData, "parent_room_id", string.Empty);
                Position = MyJsonHelper.GetVector3Field(saveData, "position");
                Rotation = MyJsonHelper.GetVector3Field(saveData, "rotation");
            }
        }

        public JSONObject GetSerializedJson()
        {
            var temp = new JSONObject();
            // The item's first name is the key the constructor uses to look the item up again.
            temp.AddField("item_name", Item.Names[0]);
            temp.AddField("is_free", IsFree);
            temp.AddField("parent_room_id", ParentRoomId);
            MyJsonHelper.AddVector3(temp, Position, "position");
            MyJsonHelper.AddVector3(temp, Rotation, "rotation");
            return temp;
        }
    }
}
