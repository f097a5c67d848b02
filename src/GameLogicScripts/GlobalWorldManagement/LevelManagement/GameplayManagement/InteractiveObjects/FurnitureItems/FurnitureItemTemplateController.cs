/*
 * Drives the translucent preview ("template") that the player aims at the floor before placing
 * furniture. On each manual update, throttled to every 0.1 s, it raycasts from the camera centre,
 * snaps the preview to a 0.05 grid, tests the box for overlaps, and tints the materials red or
 * back to their stored colours. PlaceFurnitureItem then either moves an existing
 * FurnitureItemPlacedController or spawns a new one through PlacePrefab, taking payment unless
 * work mode and the current quest make the item free. OnInitialize must run before any colour
 * change, and OnObjectGetFromPull resets the per-use state when the preview is reused.
 */
using System.Collections.Generic;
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

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.FurnitureItems
{
    public class FurnitureItemTemplateController : ToolBaseController
    {
        /// <summary>
        /// Tint applied to every material in MaterialsToColor while the preview overlaps something
        /// or is not over a floor.
        /// </summary>
        private static readonly Color InvalidTemplateColor = Color.red;

        /// <summary>
        /// Local-space box for the overlap test in CheckByBounds, together with CenterShift.
        /// </summary>
        public Bounds Bounds;
        public Vector3 CenterShift;
        /// <summary>
        /// The materials tinted by SetTemplateColor. Their shared colours are captured once in
        /// OnInitialize, at the same indices.
        /// </summary>
        public MaterialLink[] MaterialsToColor;

        private PlayerQuestManager _playerQuestManager;
        private FurnitureItemPlacedController _furnitureItemPlacedController;
        
        /// <summary>
        /// Floor heights of the current location, used by RoundHeightToFloor when the ray hits
        /// something other than a floor.
        /// </summary>
        private List<float> _floorsHeightData;
        /// <summary>
        /// Floor under the last ray hit. _canPlace is only true when this is non-null, because
        /// CheckByBounds is skipped without a floor.
        /// </summary>
        private FloorController _currentFloorController;

        private float _timer;
        private bool _canPlace;
        private float _angle;
        /// <summary>
        /// Captured each time the preview is taken from the pool. Together with the quest check, it
        /// decides whether placement is free.
        /// </summary>
        private bool _workMode;
        /// <summary>
        /// True only in work mode when the current quest has a task for SelectedItem. It makes the
        /// hint show 0 and skips payment.
        /// </summary>
        private bool _freePlace;
        private Color[] _defaultMaterialColors;

        /// <summary>
        /// Default colours are read from the shared materials before any instance material is
        /// tinted. That way SetTemplateColor(true) can restore them; without this array,
        /// SetTemplateColor would fail.
        /// </summary>
        protected override void OnInitialize()
        {
            _floorsHeightData = GlobalWorldController.Instance.GameLocationManager.CurrentLocation.FloorsData;
            _defaultMaterialColors = new Color[MaterialsToColor.Length];
            for (int i = 0; i < MaterialsToColor.Length; i++)
            {
                _defaultMaterialColors[i] = MaterialsToColor[i].GetSharedMaterial().color;
            }
        }

        /// <summary>
        /// Clears everything left from the previous use of this pooled preview. Work mode and the
        /// quest manager are fetched now, so a change in work state later is not seen until the
        /// next pull.
        /// </summary>
        public override void OnObjectGetFromPull()
        {
            SelectedItem = ItemBase.ItemBaseNull;

            _furnitureItemPlacedController = null;
            _currentFloorController = null;
            _angle = 0;
            _canPlace = false;
            _freePlace = false;
            _workMode = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerWorkController.IsOnWorkNow();
            _playerQuestManager = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerQuestManager;
            CachedTransform.localEulerAngles = Vector3.zero;
            // Starts invalid (red) and _canPlace false, so the first frame that finds a valid spot
            // counts as a state change and shows the price hint.
            SetTemplateColor(false);
        }
        protected override void OnItemSet()
        {
            // Free placement depends on the item, so it is recomputed whenever the selected item
            // changes.
            CheckFreePlacingForThisItem();
            ShowHint(false, null);
        }

        /// <summary>
        /// Turns the preview into a move operation. A non-null _furnitureItemPlacedController makes
        /// PlaceFurnitureItem relocate this controller instead of buying a new item, and suppresses
        /// the price hint.
        /// </summary>
        public void SetMoveFurnitureData(FurnitureItemPlacedController controller)
        {
            SetSelectedItem(controller.MainItem);
            _furnitureItemPlacedController = controller;
            
            // Starts the preview at the existing piece's world yaw, so moving it keeps its facing.
            SetRotationAngle(_furnitureItemPlacedController.GetCachedTransform().eulerAngles.y);
        }
        
        protected override void OnManualUpdate(float delta)
        {
            // Raycast and overlap checks run at most every 0.1 s rather than every frame.
            _timer -= delta;
            if (_timer <= 0f)
            {
                _timer = 0.1f;

                RaycastHit hit;
                if (PlayerWorldInteractionController.RaycastInCenterCameraIgnorePlayer(out hit, 5f,
                    -1029, QueryTriggerInteraction.Ignore))
                {
                    var targetPosition = hit.point;
                    // Truncates x and z to a 0.05 step, e.g. 1.23 becomes about 1.20. Because C# %
                    // keeps the sign, negative coordinates round toward zero, e.g. -1.23 becomes
                    // about -1.20.
                    targetPosition.x = targetPosition.x - targetPosition.x % 0.05f;
                    targetPosition.z = targetPosition.z - targetPosition.z % 0.05f;

                    _currentFloorController = hit.collider.gameObject.GetComponent<FloorController>();

                    // Hitting anything without a FloorController always counts as invalid; the box
                    // test only runs over a floor.
                    var currentState = _currentFloorController != null ? CheckByBounds() : false;

                    if (_currentFloorController == null)
                    {
                        // Off a floor, the preview is dropped to a stored floor height so it does
                        // not float at the hit point.
                        targetPosition.y = RoundHeightToFloor(targetPosition.y);
                    }

                    CachedTransform.position = targetPosition;

                    // Colour and hint are only touched when validity flips, not on every tick.
                    if (_canPlace != currentState)
                    {
                        _canPlace = currentState;
                        SetTemplateColor(_canPlace);
                        if (_furnitureItemPlacedController == null)
                        {
                            if (_canPlace)
                            {
                                // Shows the shop price, or 0 when _freePlace is set, using the
                                // "{0}$" format.
                                ShowHint(true, string.Format(GetCurrentPriceFormatText(), !_freePlace ? SelectedItem.BaseProperties.ShopPrice.Value : 0f));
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

        /// <summary>
        /// Does nothing unless the last check found a free spot on a floor, which also guarantees
        /// _currentFloorController is non-null below.
        /// </summary>
        public void PlaceFurnitureItem()
        {
            if (!_canPlace)
                return;

            if (_furnitureItemPlacedController != null)
            {
                // Move path: the existing piece is reparented to the room under the preview and
                // repositioned. No payment or Placed event is raised here.
                _furnitureItemPlacedController.ParentRoomController = _currentFloorController.ParentRoom;
                _furnitureItemPlacedController.PlaceAt(CachedTransform.position, CachedTransform.eulerAngles);
                
                // Asks the inventory to switch to empty hands once a move is finished.
                EventBus.Instance.Publish(Topic.InventoryEvents, 
                    new BaseEventBusMessage(Topic.InventoryEvents, "SelectEmptyHands"));
                
                SoundManager.Instance.PlayGameFxForced("install_furniture");
                return;
            }
            
            if (_workMode)
            {
                // Free quest placement charges nothing. _freePlace is then re-evaluated, so the
                // next placement reflects the quest's current answer.
                if (_freePlace)
                {
                    PlacePrefab(true, _currentFloorController.ParentRoom);
                    
                    SoundManager.Instance.PlayGameFxForced("install_furniture");
                    
                    CheckFreePlacingForThisItem();
                }
                else if (HardCurrency.Instance.PayPrice(SelectedItem.BaseProperties.ShopPrice.Value, true))
                {
                    PlacePrefab(false, _currentFloorController.ParentRoom);
                    
                    SoundManager.Instance.PlayGameFxForced("install_furniture");
                    SoundManager.Instance.PlayGameFxForced("money");
                }
            }
            else if (HardCurrency.Instance.PayPrice(SelectedItem.BaseProperties.ShopPrice.Value, true))
            {
                PlacePrefab(false, _currentFloorController.ParentRoom);
                
                SoundManager.Instance.PlayGameFxForced("install_furniture");
                SoundManager.Instance.PlayGameFxForced("money");
                
                // Analytics are only logged for paid placements outside work mode.
                FirebaseAnalytics.LogEvent("PlaceItem",
                    new Parameter("item_name", SelectedItem.Names[0]));
            }
        }

        /// <summary>
        /// Places at the preview's current pose with no payment, validity check or sound. The
        /// caller supplies the free flag and room.
        /// </summary>
        public void PlaceFree(bool isFree, RoomController parentRoomController)
        {
            PlacePrefab(isFree, parentRoomController);
        }

        public bool CanPlaceHere()
        {
            return CheckByBounds();
        }

        public void UpdateTemplateColor(bool state)
        {
            SetTemplateColor(state);
        }

        public void Rotate(bool clockwise)
        {
            SetAngle(_angle + (clockwise ? 15f : -15f));
        }

        public void Rotate(float angle)
        {
            SetAngle(_angle + angle);
        }

        /// <summary>
        /// Snaps yaw to multiples of 90. From 100: clockwise gives 100 - 10 + 90 = 180,
        /// counter-clockwise gives 90. From exactly 90, counter-clockwise gives 0.
        /// </summary>
        public void RotateClampedToMainCardinals(bool clockwise)
        {
            var currentClamped = _angle % 90f;

            SetAngle(_angle - currentClamped + (clockwise ? 90f : (currentClamped > 0 ? 0 : -90f)));
        }

        public void SetRotationAngle(float angle)
        {
            SetAngle(angle);
        }

        /// <summary>
        /// Normalises to [0, 360), e.g. -15 becomes 345 and 375 becomes 15, before applying it as
        /// local yaw.
        /// </summary>
        private void SetAngle(float angle)
        {
            _angle = angle % 360f;
            if (_angle < 0)
                _angle += 360f;

            CachedTransform.localEulerAngles = new Vector3(0, _angle, 0);
        }

        private void SetTemplateColor(bool valid)
        {
            for (var i = 0; i < MaterialsToColor.Length; i++)
            {
                MaterialsToColor[i].GetInstanceMaterial().color = (!valid) ? InvalidTemplateColor : _defaultMaterialColors[i];
            }
        }

        /// <summary>
        /// True when no non-trigger collider in the mask overlaps the box. The box is centred at
        /// the shifted local centre converted to world space, with half-extents shrunk by
        /// CenterShift and rotated with the preview.
        /// </summary>
        private bool CheckByBounds()
        {
            return !Physics.CheckBox(CachedTransform.TransformPoint(Bounds.center + CenterShift), Bounds.extents - CenterShift, CachedTransform.rotation, -5, QueryTriggerInteraction.Ignore);
        }

        /// <summary>
        /// Scans from the end of the list and returns the first stored height below the given one.
        /// For example, with [0, 3, 6] and 4.2 it returns 3. If no height is lower, the input is
        /// returned unchanged.
        /// </summary>
        private float RoundHeightToFloor(float height)
        {
            for (var i = _floorsHeightData.Count - 1; i >= 0 ; i--)
            {
                if (_floorsHeightData[i] < height)
                {
                    return _floorsHeightData[i];
                }
            }

            return height;
        }

        /// <summary>
        /// Instantiates the item prefab at the root, copies the preview's pose, and announces it.
        /// FurnitureItemsManager receives the Placed message and adds the piece to its list.
        /// </summary>
        private void PlacePrefab(bool isFree, RoomController parentRoomController)
        {
            var gameObject = AssetResourcesManager.InstantiateFromReferenceScaleSaving(SelectedItem.PrefabsProperties.Prefab, null);
            
            var furnitureItemPlacedController = gameObject.GetComponent<FurnitureItemPlacedController>();

            furnitureItemPlacedController.Initialize(SelectedItem, isFree, parentRoomController);
                
            furnitureItemPlacedController.GetCachedTransform().position = CachedTransform.position;
            furnitureItemPlacedController.GetCachedTransform().rotation = CachedTransform.rotation;

            EventBus.Instance.Publish(Topic.FurnitureUpdateEvents, new FurnitureUpdateMessage(furnitureItemPlacedController, FurnitureUpdateType.Placed));
            // Passes an empty room id when no room is given.
            EventBus.Instance.Publish(Topic.HouseEvents, new BaseEventBusMessage(Topic.HouseEvents, "ItemPlacedInRoom", parentRoomController != null ? parentRoomController.UniqueId : string.Empty));
        }
        
        private void CheckFreePlacingForThisItem()
        {
            _freePlace = _workMode && _playerQuestManager.CurrentQuest.IsItemForAnyTask(SelectedItem);
        }

        private string GetCurrentPriceFormatText()
        {
            return "{0}$";
        }
    }
}
