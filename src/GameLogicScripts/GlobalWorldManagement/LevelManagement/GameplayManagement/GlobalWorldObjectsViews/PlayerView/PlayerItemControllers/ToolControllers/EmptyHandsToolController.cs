/*
 * Finds a classic interactive object in front of the camera and, while the interact state is on,
 * advances that object's interaction every frame and publishes the progress to the UI. A countdown
 * limits the raycast to every 0.25 s while interacting and every 0.5 s otherwise.
 * SetInteractiveObject is the only place where the target changes: it cancels the old interaction,
 * starts the new one when interacting, and shows or hides the hint. Reaching a progress of 1
 * finishes the interaction and clears the target.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers
{
    public class EmptyHandsToolController : ToolBaseController
    {
        private float _timer;
        private bool _isInteractState;
        private GameObject _lineOfSightGameObject;
        private IBaseWorldInteractiveObject _lineOfSightWorldInteractiveObject;

        protected override void OnManualUpdate(float delta)
        {
            _timer -= delta;
            if (_timer <= 0)
            {
                _timer = _isInteractState ? 0.25f : 0.5f;
                UpdateLineOfSightGameObject();
            }

            // The Equals(null) test also skips a target whose Unity object has been destroyed,
            // because Unity reports such objects as equal to null while the C# reference is still
            // set.
            if (_isInteractState && _lineOfSightWorldInteractiveObject != null && !_lineOfSightWorldInteractiveObject.Equals(null))
            {
                var progress = _lineOfSightWorldInteractiveObject.Interact(delta);
                UiEventsBroadcaster.Instance.Publish(UiEventType.InteractWithObject, new UiEventBase(UiEventType.InteractWithObject, "UpdateInteractProgress", progress));

                // Clearing the target also calls CancelInteract on it, since it is still the
                // current one. The next scan then sees the same object as new, so if interaction
                // is still on, a fresh interaction starts.
                if (progress >= 1)
                {
                    _lineOfSightWorldInteractiveObject.FinishInteract();
                    SetInteractiveObject(null, null);
                }
            }
        }

        /// <summary>
        /// Zeroing the timer makes the next update rescan at once. Example: when interaction is
        /// switched on while looking at an object, its interaction starts on the next frame rather
        /// than up to 0.5 s later.
        /// </summary>
        public void SetInteractState(bool interactState)
        {
            _isInteractState = interactState;
            SetInteractiveObject(null, null);
            _timer = 0;
        }

        private void SetInteractiveObject(GameObject go, IBaseWorldInteractiveObject interactiveObject)
        {
            if(_lineOfSightWorldInteractiveObject != null && !_lineOfSightWorldInteractiveObject.Equals(null))
                _lineOfSightWorldInteractiveObject.CancelInteract();
            
            _lineOfSightGameObject = go;
            _lineOfSightWorldInteractiveObject = interactiveObject;

            if (_lineOfSightWorldInteractiveObject != null)
            {
                // StartInteract is called only in interact state, but the hint is shown in both
                // states.
                if (_isInteractState)
                {
                    _lineOfSightWorldInteractiveObject.StartInteract(1f, (int) InteractiveType.Classic);
                }

                ShowHint(true, _lineOfSightWorldInteractiveObject.GetHint((int)InteractiveType.Classic));
            }
            else
            {
                ShowHint(false);
            }
        }

        private void UpdateLineOfSightGameObject()
        {
            if (PlayerWorldInteractionController.RaycastInCenterCameraIgnorePlayer( out var hit, 5))
            {
                if (hit.collider != null)
                {
                    // Looking at the same object returns early, so the running interaction
                    // continues instead of being cancelled and restarted.
                    if (hit.collider.gameObject == _lineOfSightGameObject)
                        return;
                
                    var objectComponent = hit.collider.GetComponent<IBaseWorldInteractiveObject>();

                    // InteractiveType is read as a bit set, and the object qualifies only when its
                    // Classic bit is set. No component, other bits only, or a missed raycast all
                    // fall through and clear the target.
                    if (objectComponent != null && (objectComponent.InteractiveType & (int) InteractiveType.Classic) != 0)
                    {
                        SetInteractiveObject(hit.collider.gameObject, objectComponent);
                        return;
                    }
                }
            }

            SetInteractiveObject(null, null);
        }
    }
}
