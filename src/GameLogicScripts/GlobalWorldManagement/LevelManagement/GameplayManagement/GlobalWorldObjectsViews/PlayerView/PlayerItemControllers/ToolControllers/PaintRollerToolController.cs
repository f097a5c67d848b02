/*
 * Drives a paint roller that is loaded from paint buckets and spent on interactive surfaces. A
 * throttled centre-camera raycast in UpdateLineOfSightGameObject picks the target, decides whether
 * filling or applying is allowed, and sets CanInteract, CanGetPaintFromBucket and the hint. It
 * hands accepted targets to SetInteractiveObject, which cancels the old interaction and starts the
 * new one when the interact state is on. OnManualUpdate feeds progress and, on an apply target,
 * blends the roller's colour and scale between values stored by
 * RecalcPaintRollerTargetScaleAndColor. InteractionProgressFinished spends one stroke on an apply,
 * or reloads strokes and paint colour on a fill, then drops the target.
 */
namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers
{
    using CoreScripts.DataManagement.GameUtilitiesManagement.BitMaskEnums;
    using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;
    using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
    using DG.Tweening;
    using GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
    using GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
    using GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.SurfacePlacingItems;
    using GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
    using UnityEngine;

    public class PaintRollerToolController : ToolBaseController
    {
        public MeshRenderer RollerMeshRenderer;

        /// <summary>
        /// Strokes a full roller holds. It is replaced on item set by the item's
        /// InteractionCoefficient truncated to int, so 2.7 gives 2.
        /// </summary>
        private int _maxRetries = 1;

        /// <summary>
        /// Strokes left before the roller must be refilled. It starts at zero, so the first surface
        /// asks for a bucket.
        /// </summary>
        private int _retriesLeft;

        private float _timer;

        private bool _isInteractState;

        private GameObject _lineOfSightGameObject;

        private IBaseWorldInteractiveObject _lineOfSightWorldInteractiveObject;

        /// <summary>
        /// Tool interaction bit this controller passed to the current target; it is -1 when no
        /// target is held.
        /// </summary>
        private int _objectInteractiveType;

        /// <summary>
        /// Colour of the loaded paint. A bucket is offered only when its colour differs from this
        /// one or when the roller is not full.
        /// </summary>
        private Color _currentPaintColor = Color.cyan;

        /// <summary>
        /// Roller scale when fully loaded; the roller shrinks back toward Vector3.one as strokes
        /// are spent.
        /// </summary>
        private Vector3 _maxScale = new Vector3(1f, 1.5f, 1.5f);

        private Material _rollerMaterial;

        private ItemBase _currentPaintItem;

        public bool CanGetPaintFromBucket { get; private set; }

        public bool CanInteract { get; private set; }

        public void SetInteractState(bool interactState)
        {
            _isInteractState = interactState;
            SetInteractiveObject(null, null);
            _timer = 0f;
        }

        protected override void OnInitialize()
        {
            // Reading .material gives this renderer its own material instance, so tinting the
            // roller does not alter the shared asset.
            _rollerMaterial = RollerMeshRenderer.material;
            _rollerMaterial.color = Color.white;
            _retriesLeft = 0;
            RollerMeshRenderer.gameObject.transform.localScale = Vector3.one;
        }

        protected override void OnItemSet()
        {
            _maxRetries = (int)SelectedItem.HandyToolsProperties.InteractionCoefficient;
        }

        protected override void OnManualUpdate(float delta)
        {
            _timer -= delta;

            if (_timer <= 0f)
            {
                _timer = _isInteractState ? 0.25f : 0.5f;
                UpdateLineOfSightGameObject();
            }

            if (_isInteractState && _lineOfSightWorldInteractiveObject != null)
            {
                float interactionProgress = _lineOfSightWorldInteractiveObject.Interact(delta);
                UiEventsBroadcaster.Instance.Publish(UiEventType.InteractWithObject,
                    new UiEventBase(UiEventType.InteractWithObject, "UpdateInteractProgress",
                        interactionProgress));
                
                if (interactionProgress >= 1f)
                {
                    InteractionProgressFinished();
                }
                else if (interactionProgress > 0f)
                {
                    // Only apply targets animate the roller. As progress goes from 0 to 1, colour
                    // and scale move from the before-stroke values to the stroke's targets, so a
                    // stroke ends where RecalcPaintRollerTargetScaleAndColor aimed it.
                    if (BitmaskHelper.IsSet(_objectInteractiveType, (int)InteractiveTools.PaintRollerApply))
                    {
                        _rollerMaterial.color = Color.Lerp(_colorBeforeRetry, _targetColorAfterRetry, interactionProgress);
                        RollerMeshRenderer.transform.localScale = Vector3.Lerp(_scaleBeforeRetry, _targetScaleAfterRetry, interactionProgress);
                    }
                }
            }
        }

        private void InteractionProgressFinished()
        {
            // An apply spends one stroke. A fill reloads colour from the bucket, tweens the roller
            // to that colour and to its full scale over 0.2 seconds, and resets the strokes to the
            // maximum.
            if (BitmaskHelper.IsSet(_objectInteractiveType, (int) InteractiveTools.PaintRollerApply))
            {
                _retriesLeft--;
                _lineOfSightWorldInteractiveObject.FinishInteract();
            }

            if (BitmaskHelper.IsSet(_objectInteractiveType, (int) InteractiveTools.PaintRollerFill))
            {
                GetColorFromBucket();
                _lineOfSightWorldInteractiveObject.FinishInteract();
                
                _rollerMaterial.DOColor(_currentPaintColor, 0.2f);
                RollerMeshRenderer.gameObject.transform.DOScale(_maxScale, 0.2f);
                _retriesLeft = _maxRetries;
            }
            // Dropping the target also clears the stored GameObject, so the next raycast
            // re-evaluates the same object with the updated stroke count and colour.
            SetInteractiveObject(null, null);
        }

        private void GetColorFromBucket()
        {
            // Colour and item come from the bucket only when the target is a
            // PaintBucketInteractive; otherwise the previous paint stays loaded.
            var paintBucketInteractive = _lineOfSightWorldInteractiveObject as PaintBucketInteractive;
            if (paintBucketInteractive != null)
            {
                _currentPaintItem = paintBucketInteractive.MainItem;
                _currentPaintColor = paintBucketInteractive.MainItem.SurfaceProperties.Color;
            }
        }

        /// <summary>
        /// Endpoints of the per-stroke colour and scale blend. RecalcPaintRollerTargetScaleAndColor
        /// fills them, and every frame of an apply reads them.
        /// </summary>
        private Color _targetColorAfterRetry;

        private Vector3 _targetScaleAfterRetry;

        private Color _colorBeforeRetry;

        private Vector3 _scaleBeforeRetry;

        private void UpdateLineOfSightGameObject()
        {
            if (PlayerWorldInteractionController.RaycastInCenterCameraIgnorePlayer(out RaycastHit hit) && hit.collider != null)
            {
                if (hit.collider.gameObject == _lineOfSightGameObject)
                {
                    return;
                }

                // The old interaction is cancelled first. The new object is stored before
                // evaluation, so a rejected object stays the current one and is not re-checked
                // until the aim moves off it.
                SetInteractiveObject(null, null);
                _lineOfSightGameObject = hit.collider.gameObject;
                
                IBaseWorldInteractiveObject interactiveObject = hit.collider.GetComponent<IBaseWorldInteractiveObject>();
                if (interactiveObject != null)
                {
                    int interactiveType = interactiveObject.InteractiveType;

                    // Objects carrying the Hand bit are not handled by the roller and fall through
                    // to hide the hint.
                    if (!BitmaskHelper.IsSet(interactiveType, (int)InteractiveTools.Hand))
                    {
                        string hint;
                        if (BitmaskHelper.IsSet(interactiveType, (int)InteractiveTools.PaintRollerApply))
                        {
                            CanGetPaintFromBucket = false;
                            var interactiveSurface = _lineOfSightGameObject.GetComponent<InteractiveSurface>();

                            // A surface with holes accepts paint only once CheckHolesIsPuttied
                            // reports its holes puttied; any other surface state passes this test.
                            if ((interactiveSurface.CurrentSurfaceState == SurfaceState.WithHoles 
                                    && interactiveSurface.CheckHolesIsPuttied())
                                || interactiveSurface.CurrentSurfaceState != SurfaceState.WithHoles)
                            {
                                interactiveSurface.CurrentInteractionType = interactiveType;

                                // Painting needs a loaded roller. A surface with holes that passed
                                // the putty check is painted without the building-part and
                                // same-paint checks below.
                                if (_retriesLeft > 0)
                                {
                                    if (interactiveSurface.CurrentSurfaceState == SurfaceState.WithHoles)
                                    {
                                        CanInteract = true;
                                        SetInteractiveObject(_lineOfSightGameObject, interactiveObject, (int)InteractiveTools.PaintRollerApply, _currentPaintItem);
                                        hint = _lineOfSightWorldInteractiveObject.GetHint((int)InteractiveTools.PaintRollerApply);
                                    }
                                    else
                                    {
                                        // Otherwise the paint must list the surface's building
                                        // part. A surface whose applied item has the same first
                                        // name counts as already painted.
                                        if (_currentPaintItem.SurfaceProperties.BuildingParts.Contains(interactiveSurface.BuildingPart))
                                        {
                                            if (_currentPaintItem.Names[0] != interactiveSurface.AppliedItem.Names[0])
                                            {
                                                CanInteract = true;
                                                SetInteractiveObject(_lineOfSightGameObject, interactiveObject, (int)InteractiveTools.PaintRollerApply, _currentPaintItem);
                                                hint = _lineOfSightWorldInteractiveObject.GetHint((int)InteractiveTools.PaintRollerApply);
                                            }
                                            else
                                            {
                                                CanInteract = false;
                                                // SetInteractState(false) leaves the interact state
                                                // and clears the stored GameObject. Unlike
                                                // rejections that only set a hint, this target is
                                                // checked again on the next frame, because the timer
                                                // is zeroed.
                                                SetInteractState(false);
                                                hint = "ui-hint_already_painted";
                                            }
                                        }
                                        else
                                        {
                                            CanInteract = false;
                                            SetInteractState(false);
                                            hint = "ui-hint_cant_apply_here";
                                        }
                                    }
                                }
                                else
                                {
                                    CanInteract = false;
                                    SetInteractState(false);
                                    hint = "ui-hint_need_get_paint_from_bucket";
                                }
                            }
                            else
                            {
                                CanInteract = false;
                                SetInteractState(false);
                                hint = "ui-hint_need_plow_holes";
                            }
                        }
                        else if (BitmaskHelper.IsSet(interactiveType, (int)InteractiveTools.PaintRollerFill))
                        {
                            var paintBucketInteractive = _lineOfSightGameObject.GetComponent<PaintBucketInteractive>();
                            // A bucket of another colour can be loaded from while it has retries.
                            // A bucket of the loaded colour only tops up a roller that has spent
                            // strokes, and a full roller gets the full hint instead.
                            if (_currentPaintColor != paintBucketInteractive.Color)
                            {
                                CanGetPaintFromBucket = true;
                                if (paintBucketInteractive.CurrentRetries > 0)
                                {
                                    CanInteract = true;
                                    interactiveObject.StartInteract(SelectedItem.HandyToolsProperties.InteractionCoefficient,
                                        (int)InteractiveTools.PaintRollerFill);
                                    SetInteractiveObject(_lineOfSightGameObject, interactiveObject, (int)InteractiveTools.PaintRollerFill);
                                    hint = interactiveObject.GetHint((int)InteractiveTools.PaintRollerFill);
                                }
                                else
                                {
                                    CanInteract = false;
                                    hint = "ui-hint_paint_is_over";
                                }
                            }
                            else if (_retriesLeft != _maxRetries)
                            {
                                CanGetPaintFromBucket = true;
                                if (paintBucketInteractive.CurrentRetries > 0)
                                {
                                    CanInteract = true;
                                    interactiveObject.StartInteract(SelectedItem.HandyToolsProperties.InteractionCoefficient,
                                        (int)InteractiveTools.PaintRollerFill);
                                    SetInteractiveObject(_lineOfSightGameObject, interactiveObject, (int)InteractiveTools.PaintRollerFill);
                                    hint = interactiveObject.GetHint((int)InteractiveTools.PaintRollerFill);
                                }
                                else
                                {
                                    CanInteract = false;
                                    hint = "ui-hint_paint_is_over";
                                }
                            }
                            else
                            {
                                CanInteract = false;
                                hint = "ui-hint_paint_roller_is_full";
                            }
                        }
                        else
                        {
                            // Any other object gets the generic cannot-interact hint while its
                            // GameObject stays stored, so it is not re-evaluated until the aim
                            // leaves it.
                            CanInteract = false;
                            _lineOfSightWorldInteractiveObject = null;
                            hint = GetHintMessageWhenCantInteract(interactiveType);
                        }
                        ShowHint(true, hint);
                        return;
                    }

                    _lineOfSightWorldInteractiveObject = null;
                    CanInteract = false;
                }
                else
                {
                    _lineOfSightWorldInteractiveObject = null;
                    CanInteract = false;
                }
            }

            ShowHint(false, null);
            _objectInteractiveType = (int)InteractiveTools.Hand;
            SetInteractiveObject(null, null);
        }

        private void SetInteractiveObject(GameObject go, IBaseWorldInteractiveObject interactiveObject, int toolInteractType = -1, ItemBase item = null)
        {
            // Any held target is cancelled before it is replaced or cleared.
            if (_lineOfSightWorldInteractiveObject != null)
            {
                _lineOfSightWorldInteractiveObject.CancelInteract();
            }

            _objectInteractiveType = toolInteractType;
            _lineOfSightGameObject = go;
            _lineOfSightWorldInteractiveObject = interactiveObject;
            
            if (_lineOfSightWorldInteractiveObject != null)
            {
                // Holding a target always sets CanInteract. StartInteract also receives the item,
                // so an apply passes the loaded paint item to the surface.
                CanInteract = true;
                if (_isInteractState)
                {
                    _lineOfSightWorldInteractiveObject.StartInteract(SelectedItem.HandyToolsProperties.InteractionCoefficient, _objectInteractiveType, item);
                }
            }
        }

        public void RecalcPaintRollerTargetScaleAndColor()
        {
            // colorScale is how far the stroke's target sits toward white and base scale. With 3
            // maximum strokes: 3 left gives 1 - 2/3 = 0.33, 2 left gives 0.67 and 1 left gives 1,
            // so the last stroke ends fully white at Vector3.one. With none left it stays 0,
            // pointing at full paint colour and maximum scale.
            float colorScale = 0f;
            if (_retriesLeft > 0)
            {
                colorScale = 1f - ((_retriesLeft - 1) / (float) _maxRetries);
            }

            // The blend starts from the roller's current colour and scale, so a stroke continues
            // from wherever the previous stroke or the fill tween left it.
            _colorBeforeRetry = _rollerMaterial.color;
            _scaleBeforeRetry = RollerMeshRenderer.transform.localScale;
            _targetColorAfterRetry = Color.Lerp(_currentPaintColor, Color.white, colorScale);
            _targetScaleAfterRetry = Vector3.Lerp(_maxScale, Vector3.one, colorScale);
        }
    }
}
