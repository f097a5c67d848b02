/*
 * Drives a rake. A throttled camera raycast records whether the aim is on an
 * OutsideSurfacePlacementZone and at which point. While the interact state is on,
 * GrassManager.TryGrowGrass is called at that point every 0.1 seconds.
 */
namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers
{
    using CoreScripts.SoundManagement;
    using GlobalWorldManagement.LevelManagement.GameplayManagement.OutsideSpace;
    using UnityEngine;    

    public class RakeToolController : ToolBaseController
    {
        private float _timer;

        private bool _isInteractState;

        /// <summary>
        /// Taken once from the global world controller; if it is null, raycasting is skipped and
        /// nothing grows.
        /// </summary>
        private GrassManager _grassManager;

        private float _growTimer;

        private bool _hitInGrass;

        private Vector3 _currentHitPoint;

        private int _lastSfxIdx;
        
        protected override void OnInitialize() {
            _grassManager = GlobalWorldController.Instance.LevelManager.GameplayManager.EnvironmentManager.GrassManager;
        }

        protected override void OnManualUpdate(float delta)
        {
            _timer -= delta;

            if (_timer <= 0f)
            {
                // The hit point changes only on these ticks, so during interaction each point gets
                // about two or three TryGrowGrass calls (0.25 s between raycasts, 0.1 s between
                // calls).
                _timer = _isInteractState ? 0.25f : 0.5f;
                UpdateLineOfSightGameObject();
            }

            if (_isInteractState && _hitInGrass)
            {
                _growTimer -= delta;
                if (_growTimer <= 0f)
                {
                    _growTimer = 0.1f;
                    _grassManager.TryGrowGrass(_currentHitPoint);
                }
            }
        }

        public void SetInteractState(bool interactState)
        {
            // The raycast timer is not reset here, so the first hit can lag up to half a second
            // behind the start of interaction.
            _isInteractState = interactState;
        }

        public void PlayRakingSfx() {
            SoundManager.Instance.StopGameFx("raking_leaves_" + _lastSfxIdx);
            // Random.Range with int bounds excludes the upper bound, so the index is 0 or 1; the
            // previous clip is stopped first.
            _lastSfxIdx = Random.Range(0, 2);
            SoundManager.Instance.PlayGameFx("raking_leaves_" + _lastSfxIdx);
        }

        private void UpdateLineOfSightGameObject()
        {
            // The flag is cleared on every tick, so a miss or a hit outside a zone stops growth at
            // the next refresh.
            _hitInGrass = false;
            if (_grassManager == null)
            {
                return;
            }
            
            if (PlayerWorldInteractionController.RaycastInCenterCameraIgnorePlayer
                (out RaycastHit hit, 2f, new Vector3(0.5f, 0.15f, 0f)))
            {
                if (hit.collider == null)
                {
                    return;
                }

                var surf = hit.collider.GetComponent<OutsideSurfacePlacementZone>();
                if (surf != null)
                {
                    _hitInGrass = true;
                    _currentHitPoint = hit.point;
                }
            }
        }
    }
}
