/*
 * Drives a putty knife that is filled from a putty bucket and emptied onto walls or brick holes.
 * On a throttled centre-camera raycast, UpdateLineOfSightGameObject uses the knife's filled flag
 * and the target's state to decide whether filling or applying is allowed. It sets CanInteract,
 * CanGetPuttyFromBucket and the hint, and passes accepted targets to SetInteractiveObject. That
 * method cancels the old target and stops its sound, then, in interact state, starts the looped
 * sound named by _currentSoundName and calls StartInteract with the putty item. OnManualUpdate
 * feeds progress while interacting, and InteractionProgressFinished flips the filled flag and the
 * putty shown on the blade before dropping the target.
 */
namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers
{
    using CoreScripts.DataManagement.GameUtilitiesManagement.BitMaskEnums;
    using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;
    using CoreScripts.DataManagement.GameUtilitiesManagement.HelpersAndExtensions;
    using CoreScripts.DataManagement.ResourcesManagement.ConcreteResourcesManagers;
    using CoreScripts.SoundManagement;
    using GameDataManagement.TemplateSystem.Items.ItemBaseManagement;
    using GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.SurfacePlacingItems;
    using GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
    using GlobalWorldManagement.LevelManagement.GameplayManagement.HouseObjects;
    using UnityEngine;

    public class PuttyKnifeToolController : ToolBaseController
    {
        public MeshRenderer KnifePuttyMeshRenderer;

        /// <summary>
        /// True while the knife carries one load of putty; one fill covers one apply.
        /// </summary>
        private bool _isFilled;

        private float _timer;

        private bool _isInteractState;

        private GameObject _lineOfSightGameObject;

        private IBaseWorldInteractiveObject _lineOfSightWorldInteractiveObject;

        private int _objectInteractiveType;
        
        /// <summary>
        /// Putty items handed to StartInteract: the wall item for InteractiveSurface targets and
        /// the hole item for BrickHoleInteractive targets.
        /// </summary>
        private ItemBase _puttyWallItem;

        private ItemBase _puttyHoleItem;

        private bool _isSoundPlaying;

        /// <summary>
        /// Sound looped for the current target. SetInteractiveObject stops the sound by this name,
        /// so the name must still be the old sound's when the old target is dropped.
        /// </summary>
        private string _currentSoundName;
        
        public bool CanGetPuttyFromBucket { get; private set; }

        public bool CanInteract { get; private set; }

        public void SetInteractState(bool interactState)
        {
            _isInteractState = interactState;
            SetInteractiveObject(null, null);
            _timer = 0f;
        }
        
        protected override void OnInitialize()
        {
            // The blade renderer takes the wall putty's material and stays hidden until the first
            // fill.
            _puttyHoleItem = ItemBasePool.Instance.GetItem("putty_hole");
            _puttyWallItem = ItemBasePool.Instance.GetItem("putty_wall");
            KnifePuttyMeshRenderer.material =
                AssetResourcesManager.LoadMaterialFromReference(_puttyWallItem.SurfaceProperties.Material);
            KnifePuttyMeshRenderer.gameObject.SetActive(false);
        }

        protected override void OnManualUpdate(float delta)
        {
            _timer -= delta;

            if (_timer <= 0f)
            {
                // The target is refreshed every 0.25 s while interacting and every 0.5 s
                // otherwise; SetInteractState zeroes the timer so the next frame raycasts.
                _timer = _isInteractState ? 0.25f : 0.5f;
                UpdateLineOfSightGameObject();
            }

            // While interacting, each frame's delta advances the target's progress, and the
            // resulting 0 to 1 value is published to the UI.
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
            }
        }
        
        private void InteractionProgressFinished()
        {
            // The sound stops before either branch runs, and both branches finish the target
            // before it is dropped.
            SoundManager.Instance.StopGameFx(_currentSoundName);
            _isSoundPlaying = false;
            if (BitmaskHelper.IsSet(_objectInteractiveType, (int) InteractiveTools.PuttyKnifeApply))
            {
                // After an apply, the surface or hole under the aim is re-evaluated as new; with
                // an empty knife it now shows the need-putty hint.
                _isFilled = false;
                KnifePuttyMeshRenderer.gameObject.SetActive(false);
                _lineOfSightWorldInteractiveObject.FinishInteract();
            }

            if (BitmaskHelper.IsSet(_objectInteractiveType, (int) InteractiveTools.PuttyKnifeFill))
            {
                // Filling shows the putty on the blade. Dropping the target also clears its
                // GameObject, so the next raycast re-evaluates the bucket, and with the knife now
                // filled it takes the branch that leaves interact state.
                _isFilled = true;
                KnifePuttyMeshRenderer.gameObject.SetActive(true);
                _lineOfSightWorldInteractiveObject.FinishInteract();
            }
            SetInteractiveObject(null, null);
        }

        private void UpdateLineOfSightGameObject()
        {
            if (PlayerWorldInteractionController.RaycastInCenterCameraIgnorePlayer(out RaycastHit hit) && hit.collider != null)
            {
                if (hit.collider.gameObject == _lineOfSightGameObject)
                {
                    return;
                }

                // A new target ends the old interaction and its sound, under the old sound name,
                // before it is looked at.
                SetInteractiveObject(null, null);
                _lineOfSightGameObject = hit.collider.gameObject;

                IBaseWorldInteractiveObject interactiveObject = hit.collider.GetComponent<IBaseWorldInteractiveObject>();
                if (interactiveObject != null)
                {
                    int interactiveType = interactiveObject.InteractiveType;

                    if (!BitmaskHelper.IsSet(interactiveType, (int)InteractiveTools.Hand))
                    {
                        string hint;
                        if (BitmaskHelper.IsSet(interactiveType, (int)InteractiveTools.PuttyKnifeApply))
                        {
                            // The sound name is set before SetInteractiveObject so the new
                            // target's loop uses it; the old target was already stopped.
                            _currentSoundName = "plastering";
                            CanGetPuttyFromBucket = false;
                            var interactiveSurface = _lineOfSightGameObject.GetComponent<InteractiveSurface>();
                            // Targets with PuttyKnifeApply are InteractiveSurface walls or,
                            // failing that, BrickHoleInteractive holes; anything else gets an
                            // empty hint.
                            if (interactiveSurface != null)
                            {
                                // CurrentInteractionType is set on the surface before any checks,
                                // even when the knife ends up rejected.
                                interactiveSurface.CurrentInteractionType = (int) InteractiveTools.PuttyKnifeApply;
                                // A surface with holes is puttied over only once
                                // CheckHolesIsPuttied is true; other states pass.
                                if ((interactiveSurface.CurrentSurfaceState == SurfaceState.WithHoles &&
                                     interactiveSurface.CheckHolesIsPuttied()) ||
                                    interactiveSurface.CurrentSurfaceState != SurfaceState.WithHoles)
                                {
                                    // An unfilled knife cannot apply, so the bucket must be used
                                    // first.
                                    if (_isFilled)
                                    {
                                        // Surfaces with holes skip the building-part and same-item
                                        // checks below.
                                        if (interactiveSurface.CurrentSurfaceState == SurfaceState.WithHoles)
                                        {
                                            SetInteractiveObject(_lineOfSightGameObject, interactiveObject,
                                                (int) InteractiveTools.PuttyKnifeApply, _puttyWallItem);
                                            hint = _lineOfSightWorldInteractiveObject.GetHint((int)InteractiveTools.PuttyKnifeApply);
                                        }
                                        else
                                        {
                                            // The wall putty must list the surface's building
                                            // part, and a surface whose applied item has the wall
                                            // putty's first name is already done.
                                            if (_puttyWallItem.SurfaceProperties.BuildingParts.Contains(
                                                interactiveSurface.BuildingPart)) {
                                                if (_puttyWallItem.Names[0] != interactiveSurface.AppliedItem.Names[0])
                                                {
                                                    SetInteractiveObject(_lineOfSightGameObject, interactiveObject,
                                                        (int)InteractiveTools.PuttyKnifeApply, _puttyWallItem);
                                                    hint = _lineOfSightWorldInteractiveObject.GetHint((int)InteractiveTools.PuttyKnifeApply);
                                                }
                                                else
                                                {
                                                    // These rejections keep the GameObject stored with
                                                    // no interactive object, so the hint stays and the
                                                    // object is not re-checked until the aim moves.
                                                    CanInteract = false;
                                                    _lineOfSightWorldInteractiveObject = null;
                                                    hint = "ui-hint_already plugged";
                                                }
                                            }
                                            else {
                                                CanInteract = false;
                                                hint = "ui-hint_cant_apply_here";
                                            }
                                        }
                                    }
                                    else
                                    {
                                        CanInteract = false;
                                        _lineOfSightWorldInteractiveObject = null;
                                        hint = "ui-hint_need_get_putty_in_bucket";
                                    }
                                }
                                else
                                {
                                    CanInteract = false;
                                    _lineOfSightWorldInteractiveObject = null;
                                    hint = "ui-hint_need_plow_holes";
                                }
                            }
                            else
                            {
                                var holeInteractive = hit.collider.gameObject.GetComponent<BrickHoleInteractive>();
                                if (holeInteractive != null)
                                {
                                    if (_isFilled)
                                    {
                                        // A hole takes putty once; InPuttyState marks it as
                                        // already filled.
                                        if (!holeInteractive.InPuttyState)
                                        {
                                            SetInteractiveObject(hit.collider.gameObject, interactiveObject, (int)InteractiveTools.PuttyKnifeApply, _puttyHoleItem);
                                            hint = _lineOfSightWorldInteractiveObject.GetHint((int)InteractiveTools.PuttyKnifeApply);
                                        }
                                        else
                                        {
                                            CanInteract = false;
                                            _lineOfSightWorldInteractiveObject = null;
                                            hint = "ui-hint_already plugged";
                                        }
                                    }
                                    else
                                    {
                                        CanInteract = false;
                                        _lineOfSightWorldInteractiveObject = null;
                                        hint = "ui-hint_need_get_putty_in_bucket";
                                    }
                                }
                                else
                                {
                                    CanInteract = false;
                                    _lineOfSightWorldInteractiveObject = null;
                                    hint = string.Empty;
                                }
                            }
                        }
                        else if (BitmaskHelper.IsSet(interactiveType, (int)InteractiveTools.PuttyKnifeFill))
                        {
                            // Filling uses its own sound, set before SetInteractiveObject so that
                            // the bucket's loop plays it.
                            _currentSoundName = "putty_knife_get_putty";
                            // Only an empty knife can be filled. A full knife leaves interact
                            // state, which also clears the stored GameObject, so the bucket is
                            // checked again on the next tick.
                            if (!_isFilled)
                            {
                                CanGetPuttyFromBucket = true;
                                SetInteractiveObject(hit.collider.gameObject, interactiveObject, (int)InteractiveTools.PuttyKnifeFill);
                                hint = _lineOfSightWorldInteractiveObject.GetHint((int)InteractiveTools.PuttyKnifeFill);
                            }
                            else
                            {
                                CanInteract = false;
                                SetInteractState(false);
                                hint = string.Empty;
                            }
                        }
                        else
                        {
                            // An object of another type ends interact state and shows the generic
                            // cannot-interact hint.
                            CanInteract = false;
                            SetInteractState(false);
                            hint = GetHintMessageWhenCantInteract(interactiveType);
                        }
                        ShowHint(true, hint);
                        return;
                    }

                    // Hand-type objects and objects without the interface end interact state and
                    // hide the hint before the target is cleared below.
                    SetInteractState(false);
                    CanInteract = false;
                    ShowHint(false, null);
                }
                else
                {
                    SetInteractState(false);
                    CanInteract = false;
                    ShowHint(false, null);
                }
            }

            _objectInteractiveType = (int) InteractiveTools.Hand;
            SetInteractiveObject(null, null);
        }

        private void SetInteractiveObject(GameObject go, IBaseWorldInteractiveObject interactiveObject, int toolInteractType = -1, ItemBase item = null)
        {
            // Dropping a held target stops the current sound and cancels its interaction, so the
            // loop ends when that target is replaced or cleared.
            if (_lineOfSightWorldInteractiveObject != null)
            {
                SoundManager.Instance.StopGameFx(_currentSoundName);
                _isSoundPlaying = false;
                _lineOfSightWorldInteractiveObject.CancelInteract();
            }

            _objectInteractiveType = toolInteractType;
            _lineOfSightGameObject = go;
            _lineOfSightWorldInteractiveObject = interactiveObject;
            
            if (_lineOfSightWorldInteractiveObject != null)
            {
                // Holding a target always sets CanInteract. The sound and StartInteract begin only
                // in interact state; turning interact on reaches them because SetInteractState
                // clears the target and the next raycast accepts it again.
                CanInteract = true;
                if (_isInteractState)
                {
                    // _isSoundPlaying keeps the loop from restarting while it already plays; the
                    // cancel step above resets the flag whenever a target was held.
                    if (!_isSoundPlaying)
                    {
                        SoundManager.Instance.PlayGameFxForced(_currentSoundName, 0f, 0.5f, true);
                        _isSoundPlaying = true;
                    }

                    _lineOfSightWorldInteractiveObject.StartInteract(SelectedItem.HandyToolsProperties.InteractionCoefficient, _objectInteractiveType, item);
                }
            }
        }
    }
}
