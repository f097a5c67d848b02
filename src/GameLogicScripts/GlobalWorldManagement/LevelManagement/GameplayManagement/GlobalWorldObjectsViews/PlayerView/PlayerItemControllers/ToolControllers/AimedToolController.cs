using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;
using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers
{
    /// <summary>
    /// A tool that works on the object in view while use is held, as the mop does: it re-aims
    /// every 0.25 s while interacting (0.5 s otherwise), advances the object's progress each frame
    /// and finishes it at 1, paying Price first when it has one.
    /// </summary>
    public abstract class AimedToolController : ToolBaseController
    {
        private float _timer;

        private bool _isInteractState;

        private GameObject _lineOfSightGameObject;

        private IBaseWorldInteractiveObject _lineOfSightWorldInteractiveObject;

        public bool CanInteract { get; private set; }

        public bool IsEnoughMoney
        {
            get { return HardCurrency.Instance.Amount >= Price; }
        }

        /// <summary>
        /// The interaction bit this tool starts on its objects.
        /// </summary>
        protected abstract int InteractionType { get; }

        protected virtual int Price
        {
            get { return 0; }
        }

        public void SetInteractState(bool interactState)
        {
            _isInteractState = interactState;
            SetInteractiveObject(null, null);
            _timer = 0f;
        }

        /// <summary>
        /// The object of the aimed collider this tool can work on, or null with the hint that
        /// says why not (null hides the hint).
        /// </summary>
        protected abstract IBaseWorldInteractiveObject FindTarget(GameObject aimed, out string hint);

        protected override void OnManualUpdate(float delta)
        {
            _timer -= delta;
            if (_timer <= 0f)
            {
                _timer = _isInteractState ? 0.25f : 0.5f;
                UpdateLineOfSightGameObject();
            }

            if (_isInteractState && _lineOfSightWorldInteractiveObject != null &&
                !_lineOfSightWorldInteractiveObject.Equals(null))
            {
                float interactionProgress = _lineOfSightWorldInteractiveObject.Interact(delta);
                UiEventsBroadcaster.Instance.Publish(UiEventType.InteractWithObject,
                    new UiEventBase(UiEventType.InteractWithObject, "UpdateInteractProgress", interactionProgress));

                if (interactionProgress >= 1f)
                {
                    if (Price == 0 || HardCurrency.Instance.PayPrice(Price, true))
                    {
                        _lineOfSightWorldInteractiveObject.FinishInteract();
                    }

                    SetInteractiveObject(null, null);
                }
            }
        }

        private void SetInteractiveObject(GameObject go, IBaseWorldInteractiveObject interactiveObject)
        {
            if (_lineOfSightWorldInteractiveObject != null && !_lineOfSightWorldInteractiveObject.Equals(null))
            {
                _lineOfSightWorldInteractiveObject.CancelInteract();
            }

            _lineOfSightGameObject = go;
            _lineOfSightWorldInteractiveObject = interactiveObject;

            if (_isInteractState && _lineOfSightWorldInteractiveObject != null)
            {
                _lineOfSightWorldInteractiveObject.StartInteract(SelectedItem.HandyToolsProperties.InteractionCoefficient,
                    InteractionType, SelectedItem);
            }
        }

        private void UpdateLineOfSightGameObject()
        {
            string hint = null;
            IBaseWorldInteractiveObject target = null;
            if (PlayerWorldInteractionController.RaycastInCenterCameraIgnorePlayer(out RaycastHit hit) && hit.collider != null)
            {
                // Same object as before: keep the running interaction.
                if (hit.collider.gameObject == _lineOfSightGameObject)
                {
                    return;
                }

                target = FindTarget(hit.collider.gameObject, out hint);
            }

            CanInteract = target != null;
            SetInteractiveObject(target != null ? hit.collider.gameObject : null, target);
            ShowHint(hint != null, hint);
        }
    }
}
