/*
 * Drives the on-wall preview of a wall furniture item, then places a new copy or moves an existing
 * one. Every 0.1 seconds OnManualUpdate raycasts from the camera centre and snaps the preview to
 * the hit. It faces the preview along a wall's normal, applies the player's roll angle and tests a
 * box for overlaps. A change in validity tints the materials and updates the price hint.
 * PlaceWallFurnitureItem either repositions the controller given to SetMoveFurnitureData or pays
 * hard currency (unless free quest placement applies), then spawns the prefab. A Placed event lets
 * WallFurnitureItemsManager track the new item.
 */
using UnityEngine;
using Object = UnityEngine.Object;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
using CoreScripts.SoundManagement;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using Firebase.Analytics;
using GameLogicScripts.GameDataManagement.EventBusMessages;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;


namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WallFurnitureItems
{
    public class WallFurnitureItemTemplateController : ToolBaseController
    {
        /// <summary>
        /// Local-space box for the overlap test; CheckByBounds moves its centre by CenterShift and
        /// shrinks its half extents by the same vector.
        /// </summary>
        public Bounds Bounds;
        public Vector3 CenterShift;
        public MaterialLink[] MaterialsToColor;

        /// <summary>
        /// Tint applied to every listed material while placement is invalid.
        /// </summary>
        private static readonly Color InvalidTemplateColor = Color.red;

        private PlayerQuestManager _playerQuestManager;
        private WallFurnitureItemPlacedController _wallFurnitureItemPlacedController;
        private WallController _currentWallController;
        /// <summary>
        /// Countdown that throttles the raycast to one pass per 0.1 seconds.
        /// </summary>
        private float _timer;
        /// <summary>
        /// Last computed validity; only a change of this value triggers re-tinting and the hint
        /// update.
        /// </summary>
        private bool _canPlace;
        /// <summary>
        /// Player roll in degrees, kept in [0, 360) by SetAngle and reapplied around local forward
        /// on every raycast pass.
        /// </summary>
        private float _angle;
        /// <summary>
        /// Cached when the preview is taken from the pool; not refreshed while the preview stays
        /// active.
        /// </summary>
        private bool _workMode;
        private bool _freePlace;

        /// <summary>
        /// Original shared-material colours, index-matched to MaterialsToColor, restored when
        /// placement becomes valid.
        /// </summary>
        private Color[] _defaultMaterialColors;

        protected override void OnInitialize()
        {
            // Must run before any SetTemplateColor call, which indexes this array.
            _defaultMaterialColors = new Color[MaterialsToColor.Length];
            for (int i = 0; i < MaterialsToColor.Length; i++)
            {
                _defaultMaterialColors[i] = MaterialsToColor[i].GetSharedMaterial().color;
            }
        }

        /// <summary>
        /// Resets all per-use state because pooled previews are reused; the preview starts
        /// unrotated and red, matching _canPlace being false.
        /// </summary>
        public override void OnObjectGetFromPull()
        {
            SelectedItem = ItemBase.ItemBaseNull;
            _wallFurnitureItemPlacedController = null;
            _currentWallController = null;
            _angle = 0;
            _canPlace = false;
            _freePlace = false;
            _workMode = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager
                .PlayerWorkController.IsOnWorkNow();
            // CheckFreePlacingForThisItem reads this and _workMode, so it relies on this method
            // having run first.
            _playerQuestManager = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager
                .PlayerQuestManager;
            CachedTransform.localEulerAngles = Vector3.zero;
            SetTemplateColor(false);
        }

        protected override void OnItemSet()
        {
            // Free status depends on the newly selected item, so it is recomputed on every item
            // change.
            CheckFreePlacingForThisItem();
            ShowHint(false);
        }

        /// <summary>
        /// Switches the preview into move mode: a non-null placed controller makes placement
        /// reposition that object instead of buying a new one. The roll is recovered by turning the
        /// object's forward 90 degrees about world up and measuring the angle to its right.
        /// Unrolled, these match and give 0. Vector3.Angle is unsigned, so a roll of 180 gives 180,
        /// but a roll of 270 reads back as 90.
        /// </summary>
        public void SetMoveFurnitureData(WallFurnitureItemPlacedController controller)
        {
            SetSelectedItem(controller.MainItem);
            _wallFurnitureItemPlacedController = controller;
            Vector3 dir = Quaternion.AngleAxis(90, Vector3.up) * controller.GetCachedTransform().forward;
            SetRotationAngle(Vector3.Angle(dir, controller.GetCachedTransform().right));
        }

        protected override void OnManualUpdate(float delta)
        {
            _timer -= delta;
            if (_timer <= 0)
            {
                _timer = 0.1f;
                // 5-unit ray with the given layer mask, ignoring triggers; on a miss, position,
                // _canPlace and the tint all keep their last values.
                if (PlayerWorldInteractionController.RaycastInCenterCameraIgnorePlayer(out var hit, 5f, -1029,
                    QueryTriggerInteraction.Ignore))
                {
                    CachedTransform.position = hit.point;
                    Vector3 normal = hit.normal;
                    // A normal with almost no vertical part counts as a wall and the preview faces
                    // along it; on floors or ceilings it is only stood upright.
                    if (Mathf.Abs(normal.y) < 0.001f)
                    {
                        CachedTransform.forward = hit.normal;
                    }
                    else
                    {
                        CachedTransform.up = Vector3.up;
                    }

                    // The roll must be reapplied after every orientation, because setting forward
                    // or up discards the previous roll.
                    CachedTransform.Rotate(Vector3.forward, _angle);
                    _currentWallController = hit.collider.gameObject.GetComponent<WallController>();
                    // Valid only when the hit object carries a WallController and the box around
                    // the preview overlaps nothing.
                    bool canPlace = hit.collider != null && _currentWallController != null && CheckByBounds();
                    if (_canPlace != canPlace)
                    {
                        _canPlace = canPlace;
                        SetTemplateColor(_canPlace);
                        // The price hint is shown only when buying a new item; move mode shows no
                        // price.
                        if (_wallFurnitureItemPlacedController == null)
                        {
                            if (_canPlace)
                            {
                                // A free placement shows 0; a price of 150 renders as "150$".
                                ShowHint(true, string.Format(GetCurrentPriceFormatText(),
                                    !_freePlace ? SelectedItem.BaseProperties.ShopPrice.Value : 0));
                            }
                            else
                            {
                                ShowHint(false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the last raycast pass found a valid spot. Move mode takes priority,
        /// then work mode (free or paid), then a normal paid placement.
        /// </summary>
        public void PlaceWallFurnitureItem()
        {
            if (!_canPlace) return;

            if (_wallFurnitureItemPlacedController != null)
            {
                // The moved item adopts the room of the wall currently under the preview before
                // taking its pose.
                _wallFurnitureItemPlacedController.ParentRoomController = _currentWallController.ParentRoom;
                _wallFurnitureItemPlacedController.PlaceAt(CachedTransform.position, CachedTransform.eulerAngles);
                EventBus.Instance.Publish(Topic.InventoryEvents, new BaseEventBusMessage(
                    Topic.InventoryEvents, "SelectEmptyHands"));
                return;
            }

            if (_workMode)
            {
                if (_freePlace)
                {
                    PlacePrefab(true, _currentWallController.ParentRoom);
                    // Free status is re-evaluated after each free placement, so the next copy is
                    // free only if the quest still reports the item as needed.
                    CheckFreePlacingForThisItem();
                }
                else
                {
                    // Spawns only when PayPrice returns true; this work-mode paid path logs no
                    // analytics event.
                    if (HardCurrency.Instance.PayPrice(SelectedItem.BaseProperties.ShopPrice.Value, true))
                    {
                        PlacePrefab(false, _currentWallController.ParentRoom);
                        SoundManager.Instance.PlayGameFxForced("money");
                    }
                }
            }
            else
            {
                if (HardCurrency.Instance.PayPrice(SelectedItem.BaseProperties.ShopPrice.Value, true))
                {
                    PlacePrefab(false, _currentWallController.ParentRoom);
                    SoundManager.Instance.PlayGameFxForced("money");
                    // The analytics event records the item's first name.
                    FirebaseAnalytics.LogEvent("PlaceItem", new Parameter("item_name", SelectedItem.Names[0]));
                }
            }
        }

        /// <summary>
        /// Spawns at the current preview pose without checking _canPlace and without payment.
        /// </summary>
        public void PlaceFree(bool isFree, RoomController parentRoomController)
        {
            PlacePrefab(isFree, parentRoomController);
        }

        public void Rotate(bool clockwise)
        {
            // Fixed 15-degree steps; 350 plus 15 gives 365, which SetAngle wraps to 5.
            SetAngle(_angle + (!clockwise ? -15 : 15));
        }

        public void Rotate(float angle)
        {
            SetAngle(_angle + angle);
        }

        /// <summary>
        /// Because _angle is always in [0, 360), the remainder is in [0, 90). Clockwise snaps to
        /// the next multiple of 90, so 100 becomes 180. Counterclockwise snaps down to the current
        /// multiple when between cardinals, so 100 becomes 90. On an exact cardinal it steps back
        /// 90, so 90 becomes 0 and 0 becomes 270.
        /// </summary>
        public void RotateClampedToMainCardinals(bool clockwise)
        {
            float currentAngle = _angle % 90;
            SetAngle(_angle - currentAngle + (!clockwise ? currentAngle <= 0 ? -90 : 0 : 90));
        }

        public void SetRotationAngle(float angle)
        {
            SetAngle(angle);
        }

        private void SetAngle(float angle)
        {
            // C# % keeps the dividend's sign, so -15 stays -15 here and the next line turns it
            // into 345.
            _angle = angle % 360;
            if (_angle < 0) _angle += 360;
        }

        /// <summary>
        /// Runs only the overlap test, not the WallController check done in OnManualUpdate.
        /// </summary>
        public bool CanPlaceHere()
        {
            return CheckByBounds();
        }

        /// <summary>
        /// Tints without changing _canPlace, so OnManualUpdate's change detection still compares
        /// against the stored validity.
        /// </summary>
        public void UpdateTemplateColor(bool state)
        {
            SetTemplateColor(state);
        }

        private void SetTemplateColor(bool valid)
        {
            for (int i = 0; i < MaterialsToColor.Length; i++)
            {
                MaterialsToColor[i].GetInstanceMaterial().color = !valid ? InvalidTemplateColor : _defaultMaterialColors[i];
            }
        }

        /// <summary>
        /// Box centred at Bounds.center + CenterShift transformed to world space, rotated with the
        /// preview, tested against layer mask -5 and ignoring triggers; true means nothing
        /// overlaps. With extents (0.5, 0.5, 0.1) and CenterShift (0, 0, 0.05), the half extents
        /// become (0.5, 0.5, 0.05).
        /// </summary>
        private bool CheckByBounds()
        {
            return !Physics.CheckBox(CachedTransform.TransformPoint(Bounds.center + CenterShift),
                Bounds.extents - CenterShift, CachedTransform.rotation, -5, QueryTriggerInteraction.Ignore);
        }

        /// <summary>
        /// Instantiates and initialises the item, copies the preview pose, then publishes Placed,
        /// which WallFurnitureItemsManager uses to list the item and mark itself dirty. It also
        /// publishes ItemPlacedInRoom with the room id, or an empty string when no room is given.
        /// </summary>
        private void PlacePrefab(bool isFree, RoomController parentRoom)
        {
            GameObject furnitureObject =
                AssetResourcesManager.InstantiateFromReferenceScaleSaving(SelectedItem.PrefabsProperties.Prefab);
            WallFurnitureItemPlacedController wallFurnitureItem = furnitureObject.GetComponent<WallFurnitureItemPlacedController>();

            wallFurnitureItem.Initialize(SelectedItem, isFree, parentRoom);
            wallFurnitureItem.GetCachedTransform().position = CachedTransform.position;
            wallFurnitureItem.GetCachedTransform().rotation = CachedTransform.rotation;

            EventBus.Instance.Publish(Topic.WallFurnitureUpdateEvents, new WallFurnitureUpdateMessage(wallFurnitureItem, WallFurnitureUpdateType.Placed));
            EventBus.Instance.Publish(Topic.HouseEvents,
                new BaseEventBusMessage(Topic.HouseEvents, "ItemPlacedInRoom",
                    parentRoom != null ? parentRoom.UniqueId : string.Empty));
        }

        private void CheckFreePlacingForThisItem()
        {
            // Free only in work mode and only when the current quest has a task that uses this
            // item.
            _freePlace = _workMode && _playerQuestManager.CurrentQuest.IsItemForAnyTask(SelectedItem);
        }

        private string GetCurrentPriceFormatText()
        {
            // Format string with a single placeholder for the price.
            return "{0}$";
        }
    }
}
