/*
 * Implements a tool preview that follows the camera's centre ray, snaps to a 5 cm grid and tints
 * itself red while the spot is invalid. Every 0.1 s, OnManualUpdate raycasts and accepts a hit
 * only if the surface is nearly horizontal and of an allowed kind, which also records the parent
 * room, and the item's box is clear of colliders. PlaceItem then does one of two things. If
 * SetMoveSurfacePlacingData supplied an existing placed item, it moves that item. Otherwise it
 * spawns a new prefab, charging hard currency unless work mode is on and the current quest uses
 * the item. Yaw is kept in [0, 360), and all per-use state is reset when the object is taken from
 * the pool.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.SoundManagement;
using GameLogicScripts.GameDataManagement.EventBusMessages;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.FurnitureItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.InteriorPlacerItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WallFurnitureItems;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.SurfacePlacingItems
{
    public class SurfacePlacingItemTemplateController : ToolBaseController
    {
        /// <summary>
        /// Tint shown while placement is invalid; the valid state restores the colours captured in
        /// OnInitialize.
        /// </summary>
        private static readonly Color InvalidTemplateColor = Color.red;

        /// <summary>
        /// Local-space box; CheckByBounds moves its centre by CenterShift and shrinks its half-size
        /// by the same amount before testing overlaps.
        /// </summary>
        public Bounds Bounds;
        public Vector3 CenterShift;
        public MaterialLink[] MaterialsToColor;
        /// <summary>
        /// PlaceOnFloor and PlaceOnFurniture pick the surfaces IsRightSurface accepts; either or
        /// both may be set.
        /// </summary>
        public bool PlaceOnFloor;
        public bool PlaceOnFurniture;

        private PlayerQuestManager _playerQuestManager;
        /// <summary>
        /// Non-null only in move mode, set by SetMoveSurfacePlacingData; in that mode PlaceItem
        /// moves this item instead of buying a new one.
        /// </summary>
        private SurfacePlacingItemPlacedController _surfacePlacingItemPlaced;
        /// <summary>
        /// Written as a side effect of IsRightSurface on each newly checked collider; it stays null
        /// for surfaces that match nothing.
        /// </summary>
        private RoomController _currentParentRoom;

        /// <summary>
        /// Counts down to the next raycast, so placement is rechecked about ten times a second
        /// rather than every frame.
        /// </summary>
        private float _timer;
        private bool _canPlace;
        private float _angle;
        private bool _workMode;
        private bool _freePlace;

        private Color[] _defaultMaterialColors;
        /// <summary>
        /// These two fields cache the last collider checked and its result, so GetComponent lookups
        /// run only when the hit object changes.
        /// </summary>
        private GameObject _lastCheckedGameObject;
        private bool _lastSurfaceCheckResult;

        /// <summary>
        /// Captures each material's shared colour by index, matching MaterialsToColor, so
        /// SetTemplateColor can restore it after red tinting.
        /// </summary>
        protected override void OnInitialize()
        {
            _defaultMaterialColors = new Color[MaterialsToColor.Length];
            for (int i = 0; i < MaterialsToColor.Length; i++)
            {
                _defaultMaterialColors[i] = MaterialsToColor[i].GetSharedMaterial().color;
            }
        }

        /// <summary>
        /// Clears every per-use field for reuse from the pool. Work mode and the quest manager are
        /// read again each time, since they can differ between uses. _canPlace starts false, so the
        /// template starts red.
        /// </summary>
        public override void OnObjectGetFromPull()
        {
            SelectedItem = ItemBase.ItemBaseNull;
            _surfacePlacingItemPlaced = null;
            _currentParentRoom = null;
            _angle = 0.0f;
            _canPlace = false;
            _freePlace = false;
            // Forgetting the last collider forces the next surface check to run again and set
            // _currentParentRoom afresh.
            _lastCheckedGameObject = null;
            
            _workMode = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerWorkController.IsOnWorkNow();
            _playerQuestManager = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerQuestManager;
            
            CachedTransform.localEulerAngles = new Vector3(0.0f, _angle, 0.0f);
            SetTemplateColor(false);
        }

        /// <summary>
        /// Re-evaluates free placement for the new item and hides the hint until the next valid
        /// update shows a price.
        /// </summary>
        protected override void OnItemSet()
        {
            CheckFreePlacingForThisItem();
            ShowHint(false);
        }

        #region public

        /// <summary>
        /// Takes the item and its current yaw from the placed controller. No price hint appears in
        /// this mode, because OnManualUpdate only shows hints when no placed item is held.
        /// </summary>
        public void SetMoveSurfacePlacingData(SurfacePlacingItemPlacedController controller)
        {
            SetSelectedItem(controller.MainItem);
            _surfacePlacingItemPlaced = controller;
            SetRotationAngle(_surfacePlacingItemPlaced.GetCachedTransform().eulerAngles.y);
        }

        #endregion

        #region update

        protected override void OnManualUpdate(float delta)
        {
            _timer -= delta;
            // With a delta of 0.016 s, the timer reaches zero about every 7 frames and is then
            // reset to 0.1.
            if (_timer <= 0.0f)
            {
                _timer = 0.1f;

                RaycastHit hit;
                // Casts at most 5 units with the layer mask as given, ignoring triggers; on a
                // miss, position and validity stay as they were.
                if (PlayerWorldInteractionController.RaycastInCenterCameraIgnorePlayer(out hit, 5.0f, -1029, QueryTriggerInteraction.Ignore))
                {
                    Vector3 gridPosition = hit.point;
                    // C# % keeps the dividend's sign, so both axes snap toward zero: x = 1.23
                    // gives 1.20 and x = -1.23 gives -1.20. Y stays at the hit height.
                    gridPosition.x -= gridPosition.x % 0.05f;
                    gridPosition.z -= gridPosition.z % 0.05f;

                    CachedTransform.position = gridPosition;

                    // && short-circuits, so the surface check, and with it the parent-room update,
                    // runs only on flat hits, and the box test runs last.
                    bool updatedPlaceValue = hit.collider != null &&
                                             CheckSurfaceAngle(hit.normal) &&
                                             IsRightSurface(hit.collider.gameObject) &&
                                             CheckByBounds();
                    // Colour and hint change only on transitions, not on every tick.
                    if (_canPlace != updatedPlaceValue)
                    {
                        _canPlace = updatedPlaceValue;
                        SetTemplateColor(_canPlace);
                        if (_surfacePlacingItemPlaced == null)
                        {
                            if (_canPlace)
                            {
                                // The hint shows 0 for free placement, otherwise the shop price,
                                // through the "{0}$" format.
                                ShowHint(true, string.Format(GetCurrentPriceFormatText(), _freePlace ? 0.0f : SelectedItem.BaseProperties.ShopPrice.Value));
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

        #endregion

        #region computable

        /// <summary>
        /// Does nothing unless the last periodic check passed. A purchase in work mode is charged
        /// but, unlike the non-work branch, logs no analytics event.
        /// </summary>
        public void PlaceItem()
        {
            if (!_canPlace)
            {
                return;
            }
            
            if (_surfacePlacingItemPlaced != null)
            {
                // The moved item takes the room found under the template, and then the hands are
                // emptied through the inventory event.
                _surfacePlacingItemPlaced.ParentRoomController = _currentParentRoom;
                _surfacePlacingItemPlaced.PlaceAt(CachedTransform.position, CachedTransform.eulerAngles);
                EventBus.Instance.Publish(Topic.InventoryEvents,
                    new BaseEventBusMessage(Topic.InventoryEvents, "SelectEmptyHands"));
            }
            else
            {
                if (_workMode)
                {
                    if (_freePlace)
                    {
                        PlacePrefab(true, _currentParentRoom);
                        // Free status is re-evaluated right after placing, so the next placement
                        // of the same item may be charged.
                        CheckFreePlacingForThisItem();
                    }
                    else
                    {
                        // If PayPrice returns false, nothing is placed and no sound plays.
                        if (HardCurrency.Instance.PayPrice(SelectedItem.BaseProperties.ShopPrice.Value))
                        {
                            PlacePrefab(false, _currentParentRoom);
                            SoundManager.Instance.PlayGameFxForced("money");
                        }
                    }
                }
                else
                {
                    if (HardCurrency.Instance.PayPrice(SelectedItem.BaseProperties.ShopPrice.Value))
                    {
                        PlacePrefab(false, _currentParentRoom);
                        SoundManager.Instance.PlayGameFxForced("money");
                        
                        Firebase.Analytics.FirebaseAnalytics.LogEvent("PlaceItem", new Firebase.Analytics.Parameter("item_name", SelectedItem.Names[0]));
                    }
                }
            }
        }

        /// <summary>
        /// Turns the template by a fixed 15° step.
        /// </summary>
        public void Rotate(bool clockwise)
        {
            SetAngle(_angle + (clockwise ? 15.0f : -15.0f));
        }

        public void Rotate(float angle)
        {
            SetAngle(_angle + angle);
        }

        /// <summary>
        /// Because _angle is always in [0, 360), normalizedAngle is in [0, 90). Clockwise snaps
        /// down to the cardinal, then adds 90: 100 becomes 180, and 90 becomes 180.
        /// Counter-clockwise snaps down, or steps back 90 when already on a cardinal: 100 becomes
        /// 90, and 90 becomes 0.
        /// </summary>
        public void RotateClampedToMainCardinals(bool clockwise)
        {
            float normalizedAngle = _angle % 90.0f;
            SetAngle(_angle - normalizedAngle + (clockwise ? 90.0f : (normalizedAngle <= 0.0f ? -90.0f : 0.0f)));
        }

        public void SetRotationAngle(float angle)
        {
            SetAngle(angle);
        }

        /// <summary>
        /// Wraps into [0, 360): -15 gives -15 % 360 = -15, then +360 gives 345; 370 gives 10.
        /// </summary>
        private void SetAngle(float angle)
        {
            _angle = angle % 360.0f;
            if (_angle < 0.0f)
            {
                _angle += 360.0f;
            }
            CachedTransform.localEulerAngles = new Vector3(0.0f, _angle, 0.0f);
        }

        /// <summary>
        /// Changes only the tint; _canPlace is untouched, so the next transition in OnManualUpdate
        /// sets the colour again.
        /// </summary>
        public void UpdateTemplateColor(bool state)
        {
            SetTemplateColor(state);
        }

        /// <summary>
        /// Tests only for box overlap, not surface angle or kind.
        /// </summary>
        public bool CanPlaceHere()
        {
            return CheckByBounds();
        }

        #endregion

        #region helpers

        /// <summary>
        /// Writes to instance materials, leaving the shared materials and their saved default
        /// colours unchanged.
        /// </summary>
        private void SetTemplateColor(bool valid)
        {
            for (int i = 0; i < MaterialsToColor.Length; i++)
            {
                MaterialsToColor[i].GetInstanceMaterial().color = valid ? _defaultMaterialColors[i] : InvalidTemplateColor;
            }
        }

        /// <summary>
        /// Returns true when nothing overlaps the box. With extents (0.5, 0.5, 0.5) and CenterShift
        /// (0, 0.1, 0), the centre rises by 0.1 and the half-height drops to 0.4, so the top face
        /// stays put and the bottom face rises by 0.2.
        /// </summary>
        private bool CheckByBounds()
        {
            return !Physics.CheckBox(CachedTransform.TransformPoint(Bounds.center + CenterShift), Bounds.extents - CenterShift, CachedTransform.rotation, -5, QueryTriggerInteraction.Ignore);            
        }
        
        private bool IsRightSurface(GameObject go)
        {
            if (go == _lastCheckedGameObject)
            {
                return _lastSurfaceCheckResult;
            }
            
            _currentParentRoom = null;
            _lastCheckedGameObject = go;
            // && binds tighter than ||, so the floor is tried first and furniture only if that
            // fails. Each check sets _currentParentRoom on a match.
            _lastSurfaceCheckResult = (PlaceOnFloor && CheckIfFloor(go) || PlaceOnFurniture && CheckIfFurniture(go));

            return _lastSurfaceCheckResult;
        }

        private bool CheckSurfaceAngle(Vector3 hitNormal)
        {
            // Accepts normals less than 3° from straight up; Vector3.Angle is already
            // non-negative.
            return Mathf.Abs(Vector3.Angle(Vector3.up, hitNormal)) < 3.0f;
        }
        
        private bool CheckIfFloor(GameObject go)
        {
            FloorController floorController = go.GetComponent<FloorController>();
            if (floorController != null)
            {
                _currentParentRoom = floorController.ParentRoom;
                return true;
            }

            return false;
        }

        /// <summary>
        /// A reference collider is redirected to its ReferenceObject first. Furniture, wall
        /// furniture and interior placers are then tried in order, and the first match supplies the
        /// room.
        /// </summary>
        private bool CheckIfFurniture(GameObject go)
        {
            BaseWorldInteractiveReference worldInteractiveReference = go.GetComponent<BaseWorldInteractiveReference>();
            if (worldInteractiveReference != null)
            {
                go = worldInteractiveReference.ReferenceObject;
            }
            
            FurnitureItemPlacedController furnitureItemPlacedController = go.GetComponent<FurnitureItemPlacedController>();
            if (furnitureItemPlacedController != null)
            {
                _currentParentRoom = furnitureItemPlacedController.ParentRoomController;
                return true;
            }

            WallFurnitureItemPlacedController wallFurnitureItemPlacedController = go.GetComponent<WallFurnitureItemPlacedController>();
            if (wallFurnitureItemPlacedController != null)
            {
                _currentParentRoom = wallFurnitureItemPlacedController.ParentRoomController;
                return true;
            }

            InteriorPlacerItemPlacedController interiorPlacerItemPlacedController = go.GetComponent<InteriorPlacerItemPlacedController>();
            if (interiorPlacerItemPlacedController != null)
            {
                _currentParentRoom = interiorPlacerItemPlacedController.Placer.ParentRoom;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Spawns the item's prefab at the template's pose. The Placed message lets
        /// SurfacePlacingItemsManager add it to its list. ItemPlacedInRoom carries the room id, or
        /// an empty string when there is no room.
        /// </summary>
        private void PlacePrefab(bool isFree, RoomController parentRoomController)
        {
            GameObject go = AssetResourcesManager.InstantiateFromReferenceScaleSaving(SelectedItem.PrefabsProperties.Prefab);
            SurfacePlacingItemPlacedController controller = go.GetComponent<SurfacePlacingItemPlacedController>();
            controller.Initialize(SelectedItem, isFree, parentRoomController);

            controller.GetCachedTransform().position = CachedTransform.position;
            controller.GetCachedTransform().rotation = CachedTransform.rotation;

            EventBus.Instance.Publish(Topic.SurfacePlacingUpdateEvents, 
                new SurfacePlacingUpdateMessage(controller, SurfacePlacingeUpdateType.Placed));
            EventBus.Instance.Publish(Topic.HouseEvents,
                new BaseEventBusMessage(Topic.HouseEvents, "ItemPlacedInRoom", parentRoomController != null ? parentRoomController.UniqueId : string.Empty));
        }

        /// <summary>
        /// Free only in work mode and only when a task of the current quest uses the selected item.
        /// </summary>
        private void CheckFreePlacingForThisItem()
        {
            _freePlace = _workMode && _playerQuestManager.CurrentQuest.IsItemForAnyTask(SelectedItem);
        }
        
        private string GetCurrentPriceFormatText()
        {
            return "{0}$";
        }
        #endregion
    }
}
