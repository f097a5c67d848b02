/*
 * Drives a mop tool. On a timer it raycasts from the camera centre and keeps the first hit object
 * whose interactive type has the Mop bit as its target. While the interact state is on, it feeds
 * frame time into that target's Interact and publishes the progress to the UI.
 * SetInteractiveObject is the one place that swaps targets, so the broom loop, the StartInteract
 * and CancelInteract calls and the interaction hint stay in step with the target. SetInteractState
 * clears the target and zeroes the timer, so the next update raycasts at once and picks the target
 * up again under the new state.
 */
namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers
{
    using CoreScripts.DataManagement.GameUtilitiesManagement.BitMaskEnums;
    using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;
    using CoreScripts.SoundManagement;
    using UnityEngine;

    using InteractiveObjects.WorldInteractive;

    public class MopToolController : ToolBaseController
    {
        private float _timer;

        private bool _isInteractState;

        private GameObject _lineOfSightGameObject;

        private IBaseWorldInteractiveObject _lineOfSightWorldInteractiveObject;

        private bool _isSoundPlaying;
        
        protected override void OnManualUpdate(float delta)
        {
            _timer -= delta;
            if (_timer <= 0f)
            {
                // Raycasting is throttled: with interact state on the target is refreshed four
                // times a second, otherwise twice.
                _timer = _isInteractState ? 0.25f : 0.5f;
                UpdateLineOfSightGameObject();
            }

            // The second test catches a target whose Unity object was destroyed: the interface
            // reference is not null, but UnityEngine.Object's Equals reports it equal to null.
            if (_isInteractState && _lineOfSightWorldInteractiveObject != null &&
                !_lineOfSightWorldInteractiveObject.Equals(null))
            {
                float interactionProgress = _lineOfSightWorldInteractiveObject.Interact(delta);
                UiEventsBroadcaster.Instance.Publish(UiEventType.InteractWithObject,
                    new UiEventBase(UiEventType.InteractWithObject, "UpdateInteractProgress",
                        interactionProgress));
                // At full progress the target is finished and dropped. The stored GameObject is
                // cleared too, so the next raycast treats the same object as new and, if still
                // interacting, starts a fresh interaction on it.
                if (interactionProgress >= 1f)
                {
                    SoundManager.Instance.StopGameFx("broom");
                    _isSoundPlaying = false;
                    _lineOfSightWorldInteractiveObject.FinishInteract();
                    SetInteractiveObject(null, null);
                }
            }
        }

        public void SetInteractState(bool interactState)
        {
            _isInteractState = interactState;
            SetInteractiveObject(null, null);
            _timer = 0f;
        }

        /// <summary>
        /// Swapping targets always stops the broom and cancels the old interaction first, unless
        /// that object is destroyed; the broom sound plays only while a target is held in interact
        /// state, and the hint follows the target.
        /// </summary>
        private void SetInteractiveObject(GameObject go, IBaseWorldInteractiveObject interactiveObject)
        {
            if (_lineOfSightWorldInteractiveObject != null)
            {
                SoundManager.Instance.StopGameFx("broom");
                _isSoundPlaying = false;
                if (!_lineOfSightWorldInteractiveObject.Equals(null))
                {
                    _lineOfSightWorldInteractiveObject.CancelInteract();
                }
            }

            _lineOfSightGameObject = go;
            _lineOfSightWorldInteractiveObject = interactiveObject;

            if (_lineOfSightWorldInteractiveObject != null)
            {
                if (_isInteractState)
                {
                    if (!_isSoundPlaying)
                    {
                        SoundManager.Instance.PlayGameFxForced("broom", 0f, 0.5f, true);
                        _isSoundPlaying = true;
                    }

                    _lineOfSightWorldInteractiveObject.StartInteract(SelectedItem.HandyToolsProperties.InteractionCoefficient,
                        (int)InteractiveTools.Mop);
                }

                UiEventsBroadcaster.Instance.Publish(UiEventType.InteractWithObject,
                    new UiEventBase(UiEventType.InteractWithObject, "ShowInteractionHint",
                        Localization.Get(_lineOfSightWorldInteractiveObject.GetHint((int)InteractiveTools.Mop))));
            }
            else
            {
                UiEventsBroadcaster.Instance.Publish(UiEventType.InteractWithObject,
                    new UiEventBase(UiEventType.InteractWithObject, "HideInteractionHint"));
            }
        }

        private void UpdateLineOfSightGameObject()
        {
            if (PlayerWorldInteractionController.RaycastInCenterCameraIgnorePlayer(out RaycastHit hit) && hit.collider != null)
            {
                // The aim is still on the current target, so nothing changes and the running
                // interaction and sound carry on.
                if (hit.collider.gameObject == _lineOfSightGameObject)
                {
                    return;
                }

                IBaseWorldInteractiveObject interactiveObject = hit.collider.GetComponent<IBaseWorldInteractiveObject>();

                if (interactiveObject != null)
                {
                    int interactiveType = interactiveObject.InteractiveType;
                    // Only objects whose type bitmask includes the Mop bit are taken. A miss, an
                    // object without the interface or one of another type falls through and clears
                    // the target, which republishes the hide-hint event on each raycast.
                    if ((interactiveType & (int)InteractiveTools.Mop) != 0)
                    {
                        SetInteractiveObject(hit.collider.gameObject, interactiveObject);
                        return;
                    }
                }
            }

            SetInteractiveObject(null, null);
        }
    }
}
