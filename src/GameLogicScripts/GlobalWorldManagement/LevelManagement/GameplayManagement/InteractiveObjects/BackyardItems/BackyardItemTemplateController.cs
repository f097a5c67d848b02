/*
 * Drives a placement preview for backyard items. Every 0.1 s it casts a ray from the screen
 * center, snaps the preview to a 0.1 grid and tilts it onto near-flat surfaces. It tints the
 * preview red, or back to its normal colors, depending on whether the spot is clear and on an
 * allowed surface. PlaceBackyardItem then either moves an already placed item there or spawns a
 * new one, charging hard currency unless the player is at work and the quest covers the item.
 * OnObjectGetFromPull resets all state when the preview is reused from the pool, and the angle
 * chosen by the Rotate methods reaches the transform on the next raycast pass.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement;
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController;
using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
using CoreScripts.SoundManagement;
using Firebase.Analytics;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.OutsideSpace;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.BackyardItems
{
    public class BackyardItemTemplateController : ToolBaseController
    {
        private static readonly Color InvalidTemplateColor = Color.red;

        /// <summary>
        /// Local-space box of the item; CheckByBounds tests it with the center moved by CenterShift
        /// and the half-size reduced by the same amount.
        /// </summary>
        public Bounds Bounds;

        public Vector3 CenterShift;

        public MaterialLink[] MaterialsToColor;

        /// <summary>
        /// Yaw in degrees, kept in [0, 360) by SetAngle; it is applied to the transform only inside
        /// CheckSurfaceAngleAndUpdateTemplateNormal.
        /// </summary>
        private float _angle;

        /// <summary>
        /// Result of the last completed check; the tint and the hint change only when it flips.
        /// </summary>
        private bool _canPlace;

        /// <summary>
        /// True when placing costs nothing; set only in work mode when the current quest lists the
        /// selected item.
        /// </summary>
        private bool _freePlace;

        private bool _lastSurfaceCheckResult;

        private GameObject _lastCheckedGameObject;

        private Color[] _defaultMaterialColors;

        private PlayerQuestManager _playerQuestManager;

        /// <summary>
        /// Non-null while an already placed item is being moved rather than a new one being bought.
        /// </summary>
        private BackyardItemPlacedController _backyardItemPlacedController;

        /// <summary>
        /// Countdown that limits the raycast to one pass per 0.1 s; at zero or below, the next
        /// update checks at once.
        /// </summary>
        private float _timer;

        private bool _workMode;

        protected override void OnInitialize()
        {
            // Captures each material's shared color once, so SetTemplateColor can restore it after
            // tinting the instance copy red; index i here must match index i there.
            _defaultMaterialColors = new Color[MaterialsToColor.Length];
            for (var i = 0; i < MaterialsToColor.Length; i++)
            {
                _defaultMaterialColors[i] = MaterialsToColor[i].GetSharedMaterial().color;
            }
        }

        public override void OnObjectGetFromPull()
        {
            SelectedItem = ItemBase.ItemBaseNull;
            _backyardItemPlacedController = null;
            _angle = 0f;
            _canPlace = false;
            _freePlace = false;
            _lastCheckedGameObject = null;
            // Work mode is read only when the preview is taken from the pool, so a change while it
            // is out is not seen.
            _workMode = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerWorkController
                .IsOnWorkNow();
            _playerQuestManager = GlobalWorldController.Instance.EntityManager.PlayerController.CurrentLocationManager.PlayerQuestManager;
            CachedTransform.localEulerAngles = Vector3.zero;
            // Starts red to match _canPlace being false, so the first passing check flips both the
            // tint and the hint.
            SetTemplateColor(false);
        }

        protected override void OnItemSet()
        {
            // The free flag depends on the item, so it is recomputed for the newly set item.
            CheckFreePlacingForThisItem();
            ShowHint(false, null);
        }

        public void SetMoveBackyardItemData(BackyardItemPlacedController controller)
        {
            SetSelectedItem(controller.MainItem);
            _backyardItemPlacedController = controller;
            // Copies only the yaw of the item being moved; any tilt comes from the surface on the
            // next check.
            SetRotationAngle(_backyardItemPlacedController.GetCachedTransform().eulerAngles.y);
        }

        protected override void OnManualUpdate(float delta)
        {
            _timer -= delta;
            if (_timer <= 0)
            {
                _timer = 0.1f;
                RaycastHit hit;
                // Excludes layers 2 and 10 from the ray; layer 2 is Unity's built-in Ignore
                // Raycast layer.
                const int layerMask = ~((1 << 2) + (1 << 10));
                if (PlayerWorldInteractionController.RaycastInCenterCameraIgnorePlayer(out hit, 5f, layerMask,
                    QueryTriggerInteraction.Ignore))
                {
                    var pos = hit.point;
                    // Snaps x and z toward zero onto a 0.1 grid, because % keeps the sign: 1.27
                    // becomes 1.2 and -0.25 becomes -0.2.
                    pos.x = pos.x - pos.x % 0.1f;
                    pos.z = pos.z - pos.z % 0.1f;
                    // Position is set before the checks because CheckByBounds tests around the
                    // current transform.
                    CachedTransform.position = pos;
                    // Order matters: the angle check also orients the transform, and the box test
                    // then uses that rotation. Once one check fails the rest are skipped, so on a
                    // steep hit the preview stays upright and unplaceable.
                    var canPlace = hit.collider != null && CheckSurfaceAngleAndUpdateTemplateNormal(hit.normal) &&
                                   IsRightSurface(hit.collider.gameObject) && CheckByBounds();

                    if (_canPlace != canPlace)
                    {
                        _canPlace = canPlace;
                        SetTemplateColor(_canPlace);
                        // No price hint is shown while an existing item is being moved.
                        if (_backyardItemPlacedController == null)
                        {
                            if (_canPlace)
                            {
                                // Shows 0 for free placement, otherwise the shop price, e.g.
                                // "250$".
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

        public void PlaceBackyardItem()
        {
            // Nothing happens unless the latest check passed; a missed ray leaves the previous
            // result standing.
            if (!_canPlace)
                return;
            if (_backyardItemPlacedController != null)
            {
                // Moving costs nothing and creates nothing: the placed item takes the template's
                // position and full rotation, then the hands are emptied.
                _backyardItemPlacedController.PlaceAt(CachedTransform.position, CachedTransform.eulerAngles);
                SoundManager.Instance.PlayGameFxForced("install_furniture");
                EventBus.Instance.Publish(Topic.InventoryEvents, new BaseEventBusMessage(Topic.InventoryEvents, "SelectEmptyHands"));
                return;
            }
            if (_workMode)
            {
                if (_freePlace)
                {
                    PlacePrefab(true);
                    SoundManager.Instance.PlayGameFxForced("install_furniture");
                    // Free status is recomputed after each free placement, so the next placement
                    // is charged if the quest check no longer holds.
                    CheckFreePlacingForThisItem();
                }
                else
                {
                    // The item is placed only if the payment call returns true.
                    if (HardCurrency.Instance.PayPrice(SelectedItem.BaseProperties.ShopPrice.Value, true))
                    {
                        PlacePrefab(false);
                        SoundManager.Instance.PlayGameFxForced("install_furniture");
                        SoundManager.Instance.PlayGameFxForced("money");
                    }
                }
            }
            else
            {
                if (HardCurrency.Instance.PayPrice(SelectedItem.BaseProperties.ShopPrice.Value, true))
                {
                    PlacePrefab(false);
                    SoundManager.Instance.PlayGameFxForced("install_furniture");
                    SoundManager.Instance.PlayGameFxForced("money");
                    // Analytics is logged only for purchases outside work mode, keyed by the
                    // item's first name.
                    FirebaseAnalytics.LogEvent("PlaceItem",
                        "item_name", SelectedItem.Names[0]);
                }
            }
        }

        public void PlaceFree(bool isFree)
        {
            // Skips the _canPlace check and payment entirely.
            PlacePrefab(isFree);
        }

        public bool CanPlaceHere()
        {
            // Checks only for overlaps, not the surface type or its tilt.
            return CheckByBounds();
        }

        public void UpdateTemplateColor(bool state)
        {
            // Changes the tint without touching _canPlace; the next flip of the check result sets
            // the tint again.
            SetTemplateColor(state);
        }

        public void Rotate(bool clockwise)
        {
            // Steps 15° per call; SetAngle wraps the result, so 0 turned counterclockwise becomes
            // 345.
            SetAngle(_angle + (!clockwise ? -15f : 15f));
        }

        public void Rotate(float angle)
        {
            SetAngle(_angle + angle);
        }

        public void RotateClampedToMainCardinals(bool clockwise)
        {
            // _angle is in [0, 360), so shift is how far it sits past the last multiple of 90.
            // Clockwise goes to the next multiple (100 → 180, 90 → 180). Counterclockwise drops to
            // the current multiple when off-axis (100 → 90) and takes a full step when on-axis (90
            // → 0, and 0 → -90, which wraps to 270).
            var shift = _angle % 90.0f;
            SetAngle(_angle - shift + (!clockwise ? shift > 0.0 ? 0.0f : -90.0f : 90.0f));
        }

        public void SetRotationAngle(float angle)
        {
            SetAngle(angle);
        }

        private void SetAngle(float angle)
        {
            // C# % keeps the sign, so negative results are shifted up: -15 becomes 345 and 375
            // becomes 15.
            _angle = angle % 360f;
            if (_angle < 0)
            {
                _angle += 360f;
            }
        }

        private void SetTemplateColor(bool valid)
        {
            for (var i = 0; i < MaterialsToColor.Length; i++)
            {
                // An invalid spot tints every instance material red; a valid one restores the
                // colors saved in OnInitialize.
                MaterialsToColor[i].GetInstanceMaterial().color = !valid ? InvalidTemplateColor : _defaultMaterialColors[i];
            }
        }

        private bool CheckByBounds()
        {
            // True when no non-trigger collider outside layer 2 overlaps the rotated box. With
            // extents (0.5, 0.5, 0.5) and CenterShift (0, 0.05, 0), the box center rises by 0.05
            // and its half-height drops to 0.45, so its bottom face sits 0.1 higher while its top
            // stays put.
            return !Physics.CheckBox(CachedTransform.TransformPoint(Bounds.center + CenterShift), Bounds.extents - CenterShift,
                CachedTransform.rotation, ~(1 << 2),
                QueryTriggerInteraction.Ignore);
        }

        private void PlacePrefab(bool isFree)
        {
            // Spawns a new item from the item's prefab, copies the template's pose and announces
            // it on the backyard item topic; no payment happens here.
            var newGameItemGo = AssetResourcesManager.InstantiateFromReferenceScaleSaving(SelectedItem.PrefabsProperties.Prefab);
            var controller = newGameItemGo.GetComponent<BackyardItemPlacedController>();
            controller.Initialize(SelectedItem, isFree);
            controller.GetCachedTransform().position = CachedTransform.position;
            controller.GetCachedTransform().rotation = CachedTransform.rotation;
            EventBus.Instance.Publish(Topic.BackyardItemUpdateEvents,
                new BaseEventBusMessage(Topic.BackyardItemUpdateEvents, "ItemPlaced", controller));
        }

        private void CheckFreePlacingForThisItem()
        {
            // Free only in work mode, and only when the current quest uses this item in some task.
            _freePlace = _workMode && _playerQuestManager.CurrentQuest.IsItemForAnyTask(SelectedItem);
        }

        private string GetCurrentPriceFormatText()
        {
            return "{0}$";
        }

        private bool CheckSurfaceAngleAndUpdateTemplateNormal(Vector3 hitNormal)
        {
            // A surface within 5° of horizontal tilts the preview to its normal, and the stored
            // yaw is then applied around that tilted up axis; a steeper hit resets the preview to
            // upright and fails.
            if (Mathf.Abs(Vector3.Angle(Vector3.up, hitNormal)) < 5f)
            {
                CachedTransform.up = hitNormal;
                CachedTransform.Rotate(Vector3.up, _angle);
                return true;
            }

            CachedTransform.up = Vector3.up;
            CachedTransform.Rotate(Vector3.up, _angle);
            return false;
        }

        /// <summary>
        /// The result is cached per last hit object so GetComponent calls are skipped while the ray
        /// stays on one object. The cache is keyed only on the object, not on the selected item,
        /// so it is reset when the template is taken from the pool for the next item.
        /// </summary>
        private bool IsRightSurface(GameObject go)
        {
            if (go == _lastCheckedGameObject)
            {
                return _lastSurfaceCheckResult;
            }

            // An item without initialized backyard data, or no item at all, may rest on top of
            // other placed items.
            bool canPlaceOnGround = true;
            if (SelectedItem != ItemBase.ItemBaseNull && SelectedItem.BackyardProperties.Initialized)
            {
                canPlaceOnGround = SelectedItem.BackyardProperties.CanPlaceOnGroundSurfaces;
            }
            
            _lastCheckedGameObject = go;
            // A placement-zone object is always accepted; the top of another placed item is
            // accepted only when this item allows it.
            _lastSurfaceCheckResult = CheckIfGround(go) || (canPlaceOnGround && CheckIfGroundSurface(go));
            return _lastSurfaceCheckResult;
        }

        private bool CheckIfGround(GameObject go)
        {
            return go.GetComponent<OutsideSurfacePlacementZone>() != null;
        }

        private bool CheckIfGroundSurface(GameObject go)
        {
            // The collider can sit on an object that only links to the placed item, so the link's
            // ReferenceObject is searched as a fallback.
            var backyardItemPlacedController = go.GetComponent<BackyardItemPlacedController>();
            if (backyardItemPlacedController == null)
            {
                var baseWorldInteractiveReference = go.GetComponent<WorldInteractive.BaseWorldInteractiveReference>();
                if (baseWorldInteractiveReference != null)
                {
                    backyardItemPlacedController =
                        baseWorldInteractiveReference.ReferenceObject.GetComponent<BackyardItemPlacedController>();
                }
            }

            return backyardItemPlacedController != null && backyardItemPlacedController.GroundSurface;
        }
    }
}
