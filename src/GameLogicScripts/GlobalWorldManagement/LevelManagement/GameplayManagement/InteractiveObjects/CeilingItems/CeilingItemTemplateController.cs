/*
 * Drives a placement preview for ceiling-mounted items. Every 0.1 s it casts a ray from the screen
 * center and snaps the hit to a 0.05 grid. The spot counts as placeable only when the hit object
 * has a CeilingController and the item's box overlaps nothing. A hit off any ceiling lifts the
 * preview to the next ceiling height from the location's data. PlaceCeilingItem then moves an
 * existing item there or spawns a new one, records the ceiling's room, and charges hard currency
 * unless the player is at work and the quest covers the item. Rotation is written to the transform
 * whenever the angle changes, and OnObjectGetFromPull resets state when the preview is reused from
 * the pool.
 */
using System.Collections.Generic;
using CoreScripts.DataManagement.GameUtilitiesManagement;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.SoundManagement;
using Firebase.Analytics;
using GameLogicScripts.GameDataManagement.EventBusMessages;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using UnityEngine;
using ItemBase = GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement.ItemBase;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.CeilingItems
{
    public class CeilingItemTemplateController : ToolBaseController
    {
        /// <summary>
        /// Local box tested by CheckByBounds, with its center moved by CenterShift and its
        /// half-size reduced by the same amount.
        /// </summary>
        public Bounds Bounds;
        public Vector3 CenterShift;
        public MaterialLink[] MaterialsToColor;

        private static readonly Color InvalidTemplateColor = Color.red;

        /// <summary>
        /// Yaw in [0, 360), written to the transform by every SetAngle call.
        /// </summary>
        private float _angle;

        private bool _canPlace;

        private bool _freePlace;

        private float _timer;

        /// <summary>
        /// Ceiling heights of the current location, read once at initialization and searched in
        /// list order.
        /// </summary>
        private List<float> _ceilingsHeightData;

        private Color[] _defaultMaterialColors;

        private PlayerQuestManager _playerQuestManager;

        /// <summary>
        /// Non-null while an existing item is being moved rather than a new one being bought.
        /// </summary>
        private CeilingItemPlacedController _ceilingItemPlacedController;

        /// <summary>
        /// Ceiling under the last hit; it is non-null whenever _canPlace is true, since a spot
        /// passes only when a ceiling was found in the same check.
        /// </summary>
        private CeilingController _currentCeilingController;

        private bool _workMode;

        protected override void OnInitialize()
        {
            _ceilingsHeightData = GlobalWorldController.Instance.GameLocationManager.CurrentLocation.CeilingsData;
            _defaultMaterialColors = new Color[MaterialsToColor.Length];
            for (var i = 0; i < MaterialsToColor.Length; i++)
            {
                _defaultMaterialColors[i] = MaterialsToColor[i].GetSharedMaterial().color;
            }
        }

        public override void OnObjectGetFromPull()
        {
            SelectedItem = ItemBase.ItemBaseNull;
            _ceilingItemPlacedController = null;
            _currentCeilingController = null;
            _angle = 0f;
            _canPlace = false;
            _freePlace = false;
            // Work mode is read only when the preview is taken from the pool.
            _workMode = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerWorkController
                .IsOnWorkNow();
            _playerQuestManager = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerQuestManager;
            // The rotation is reset directly here, while _angle is set to zero, which keeps the
            // two in step.
            CachedTransform.localEulerAngles = Vector3.zero;
            SetTemplateColor(false);
        }

        protected override void OnItemSet()
        {
            CheckFreePlacingForThisItem();
            ShowHint(false, null);
        }

        public void SetMoveCeilingItemData(CeilingItemPlacedController controller)
        {
            SetSelectedItem(controller.MainItem);
            _ceilingItemPlacedController = controller;
            // Copies only the yaw of the item being moved.
            SetRotationAngle(_ceilingItemPlacedController.GetCachedTransform().eulerAngles.y);
        }

        protected override void OnManualUpdate(float delta)
        {
            _timer -= delta;
            if (_timer <= 0)
            {
                _timer = 0.1f;
                RaycastHit hit;
                // Excludes layers 2 and 10; a ceiling item being moved is on layer 2, so the ray
                // passes through it.
                const int layerMask = ~((1 << 2) + (1 << 10));
                if (PlayerWorldInteractionController.RaycastInCenterCameraIgnorePlayer(out hit, 5f, layerMask,
                    QueryTriggerInteraction.Ignore))
                {
                    var hitPoint = hit.point;
                    // Snaps toward zero on a 0.05 grid: 2.37 becomes 2.35 and -0.12 becomes -0.1.
                    hitPoint.x = hitPoint.x - hitPoint.x % 0.05f;
                    hitPoint.z = hitPoint.z - hitPoint.z % 0.05f;
                    // Overwritten on every hit; a missed ray leaves both this value and _canPlace
                    // from the previous hit.
                    _currentCeilingController = hit.collider.gameObject.GetComponent<CeilingController>();
                    bool canPlace;
                    if (_currentCeilingController != null)
                    {
                        // Unlike the backyard version, there is no surface-angle check.
                        // Orientation comes only from SetAngle. The box is tested at the new spot.
                        CachedTransform.position = hitPoint;
                        canPlace = CheckByBounds();
                    }
                    else
                    {
                        canPlace = false;
                        // Not placeable, but the preview is still shown, lifted to the next
                        // ceiling height; a hit at 1.2 with heights [2.8, 5.6] shows it at 2.8.
                        hitPoint.y = RoundHeightToCeiling(hitPoint.y);
                    }

                    // Applies the snapped point in both branches; on a ceiling hit it repeats the
                    // value already set.
                    CachedTransform.position = hitPoint;

                    if (_canPlace != canPlace)
                    {
                        _canPlace = canPlace;
                        SetTemplateColor(_canPlace);
                        // No price hint is shown while an existing item is being moved.
                        if (_ceilingItemPlacedController == null)
                        {
                            if (_canPlace)
                            {
                                ShowHint(true,
                                    string.Format(GetCurrentPriceFormatText(), _freePlace ? 0 : SelectedItem.BaseProperties.ShopPrice.Value));
                            }
                            else
                            {
                                ShowHint(false, null);
                            }
                        }
                    }
                }
            }
        }

        public void PlaceCeilingItem()
        {
            if (!_canPlace)
                return;
            if (_ceilingItemPlacedController != null)
            {
                // The moved item takes the room of the ceiling it lands on, so moving it between
                // rooms updates its parent.
                _ceilingItemPlacedController.ParentRoomController = _currentCeilingController.ParentRoom;
                _ceilingItemPlacedController.PlaceAt(CachedTransform.position, CachedTransform.eulerAngles);
                EventBus.Instance.Publish(Topic.InventoryEvents, new BaseEventBusMessage(Topic.InventoryEvents, "SelectEmptyHands"));
                return;
            }
            if (_workMode)
            {
                if (_freePlace)
                {
                    PlacePrefab(true, _currentCeilingController.ParentRoom);
                    SoundManager.Instance.PlayGameFxForced("install_furniture");
                    // Free status is recomputed after each free placement, so the next placement
                    // is charged if the quest check no longer holds.
                    CheckFreePlacingForThisItem();
                }
                else
                {
                    // The item is spawned only if the payment call returns true.
                    if (HardCurrency.Instance.PayPrice(SelectedItem.BaseProperties.ShopPrice.Value, true))
                    {
                        PlacePrefab(false, _currentCeilingController.ParentRoom);
                        SoundManager.Instance.PlayGameFxForced("install_furniture");
                        SoundManager.Instance.PlayGameFxForced("money");
                    }
                }
            }
            else
            {
                if (HardCurrency.Instance.PayPrice(SelectedItem.BaseProperties.ShopPrice.Value, true))
                {
                    PlacePrefab(false, _currentCeilingController.ParentRoom);
                    SoundManager.Instance.PlayGameFxForced("install_furniture");
                    SoundManager.Instance.PlayGameFxForced("money");
                    // Analytics is logged only for purchases outside work mode.
                    FirebaseAnalytics.LogEvent("PlaceItem",
                        "item_name", SelectedItem.Names[0]);
                }
            }
        }

        public void Rotate(bool clockwise)
        {
            SetAngle(_angle +
                     (!clockwise ? -15f : 15f));
        }
        
        public void Rotate(float angle)
        {
            SetAngle(_angle + angle);
        }

        public void RotateClampedToMainCardinals(bool clockwise)
        {
            var shift = _angle % 90.0f;
            // Snaps to multiples of 90: from 100, clockwise gives 180 and counterclockwise gives
            // 90; from 0, counterclockwise gives -90, which wraps to 270.
            SetAngle(_angle - shift + (!clockwise ? shift > 0.0 ? 0.0f : -90.0f : 90.0f));
        }
        
        public void SetRotationAngle(float angle)
        {
            SetAngle(angle);
        }

        private void SetAngle(float angle)
        {
            // Wraps into [0, 360), so -15 becomes 345.
            _angle = angle % 360f;
            if (_angle < 0)
            {
                _angle += 360f;
            }

            // The yaw is applied right away with no surface tilt.
            CachedTransform.localEulerAngles = new Vector3(0f, _angle, 0f);
        }

        private void SetTemplateColor(bool valid)
        {
            for (var i = 0; i < MaterialsToColor.Length; i++)
            {
                MaterialsToColor[i].GetInstanceMaterial().color = !valid ? InvalidTemplateColor : _defaultMaterialColors[i];
            }
        }

        private bool CheckByBounds()
        {
            // True when no non-trigger collider outside layer 2 overlaps the rotated box.
            return !Physics.CheckBox(CachedTransform.TransformPoint(Bounds.center + CenterShift), Bounds.extents - CenterShift,
                CachedTransform.rotation, ~(1 << 2),
                QueryTriggerInteraction.Ignore);
        }

        private float RoundHeightToCeiling(float height)
        {
            // Returns the first listed height above the hit, not the nearest one; if no listed
            // height is above it, the hit height is kept.
            for (var i = 0; i < _ceilingsHeightData.Count; i++)
            {
                if (_ceilingsHeightData[i] > height)
                {
                    return _ceilingsHeightData[i];
                }
            }

            return height;
        }

        private void PlacePrefab(bool isFree, RoomController parentRoom)
        {
            // Spawns the prefab, copies the template's pose and ties the item to the room. It then
            // announces the item on the ceiling item topic and on the house topic, with the room
            // id or an empty one.
            var newGameItemGo = AssetResourcesManager.InstantiateFromReferenceScaleSaving(SelectedItem.PrefabsProperties.Prefab);
            var controller = newGameItemGo.GetComponent<CeilingItemPlacedController>();
            controller.Initialize(SelectedItem, isFree, parentRoom);
            controller.GetCachedTransform().position = CachedTransform.position;
            controller.GetCachedTransform().rotation = CachedTransform.rotation;
            EventBus.Instance.Publish(Topic.CeilingItemUpdateEvents, new CeilingItemUpdateMessage(controller, CeilingItemUpdateType.Placed));
            EventBus.Instance.Publish(Topic.HouseEvents,
                new BaseEventBusMessage(Topic.HouseEvents, "ItemPlacedInRoom", parentRoom != null ? parentRoom.UniqueId : string.Empty));
        }

        private void CheckFreePlacingForThisItem()
        {
            // Free only in work mode, and only when the current quest uses this item in some task.
            _freePlace = _workMode && _playerQuestManager.CurrentQuest.IsItemForAnyTask(SelectedItem);
        }
        
        private string GetCurrentPriceFormatText()
        {
            // Formats the price with a trailing dollar sign, e.g. "250$".
            return "{0}$";
        }
    }
}
