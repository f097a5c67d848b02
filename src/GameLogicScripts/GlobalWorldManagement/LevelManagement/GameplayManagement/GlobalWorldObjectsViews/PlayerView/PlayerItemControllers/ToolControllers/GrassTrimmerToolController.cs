/*
 * Trims grass where the player aims while the interact state is on, spinning the blade and playing
 * a looping sound for as long as that state lasts. A countdown rescans what the camera is aiming
 * at every 0.25 s while interacting and every 0.5 s otherwise. Each scan records whether the aim
 * hits an outdoor placement zone and where. Between scans, trimming is attempted at the last hit
 * point every 0.1 s, and particles keep playing while trims succeed.
 */
using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;
using CoreScripts.SoundManagement;
using DG.Tweening;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.OutsideSpace;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers
{
    public class GrassTrimmerToolController : ToolBaseController
    {
        [SerializeField] private ParticleSystem _grassParticles;
        [SerializeField] private Transform _bladeTransform;

        private float _timer;
        private bool _isInteractState;
        private float _trimTimer;
        private bool _hitInGrass;
        private Vector3 _currentHitPoint;
        private GrassManager _grassManager;
        private Tweener _rotationTweener;
        private float _grassTimer;

        protected override void OnInitialize()
        {
            // Looked up once; if it is null, no scan ever marks a grass hit, so trimming never
            // runs.
            _grassManager = GlobalWorldController.Instance.LevelManager.GameplayManager.EnvironmentManager.GrassManager;
        }

        protected override void OnManualUpdate(float delta)
        {
            _timer -= delta;
            _grassTimer -= delta;
            if (_timer <= 0)
            {
                _timer = _isInteractState ? 0.25f : 0.5f;
                UpdateLineOfSightGameObject();
            }

            if (_isInteractState && _hitInGrass)
            {
                _trimTimer -= delta;
                if (_trimTimer <= 0)
                {
                    _trimTimer = 0.1f;

                    // The particles linger after a failed trim. Example: a success at 0 s sets the
                    // grass timer to 0.2; failures at 0.1 s leave them playing, and the failure
                    // near 0.2 s, once the timer reaches 0, stops them.
                    if (_grassManager.TryTrimGrass(_currentHitPoint))
                    {
                        SpawnGrassParticles();
                    }
                    else if(_grassTimer <= 0)
                    {
                        StopSpawnGrassParticles();
                    }
                }
            }
            else
            {
                // Leaving interact state or aiming off the grass stops the particles at once,
                // without the 0.2 s linger.
                StopSpawnGrassParticles();
            }
        }

        /// <summary>
        /// The scan timer is not reset here, so after switching on, the first grass check can wait
        /// up to 0.5 s.
        /// </summary>
        public void SetInteractState(bool interactState)
        {
            _isInteractState = interactState;

            if (_isInteractState)
            {
                // Any running spin is killed first so repeated calls never stack tweens on the
                // blade.
                if (_rotationTweener != null && _rotationTweener.IsActive())
                    _rotationTweener.Kill();
                // Turns the blade one full turn about local Y every 0.1 s, relative to its current
                // angle, looping until it is killed.
                _rotationTweener = _bladeTransform.DOLocalRotate(new Vector3(0, -360, 0), 0.1f, RotateMode.FastBeyond360)
                    .SetEase(Ease.Linear).SetRelative().SetLoops(-1, LoopType.Incremental);
                
                PlayTrimSound();
            }
            else
            {
                if (_rotationTweener != null && _rotationTweener.IsActive())
                    _rotationTweener.Kill();
                
                StopTrimSound();
            }
        }

        private void UpdateLineOfSightGameObject()
        {
            // Cleared first so that a miss, a collider without the zone component, or a missing
            // grass manager all leave trimming off.
            _hitInGrass = false;
            if (_grassManager == null)
                return;

            // Reaches 2 units, compared with the 5 units used for empty hands.
            if (PlayerWorldInteractionController.RaycastInCenterCameraIgnorePlayer( out var hit, 2, new Vector3(0.5f, 0.15f, 0)))
            {
                if (hit.collider != null && hit.collider.GetComponent<OutsideSurfacePlacementZone>() != null)
                {
                    _hitInGrass = true;
                    _currentHitPoint = hit.point;
                }
            }
        }

        private void SpawnGrassParticles()
        {
            _grassTimer = 0.2f;
            _grassParticles.Play();
        }

        private void StopSpawnGrassParticles()
        {
            if(!_grassParticles.isStopped)
                _grassParticles.Stop();
        }

        private void PlayTrimSound()
        {
            // Any playing instance of the loop is stopped before it is started again with looping
            // on.
            SoundManager.Instance.StopGameFx("grass_trimmer_action_loop", 0);
            SoundManager.Instance.PlayGameFxForced("grass_trimmer_action_loop", 0.1f, 0.5f, loop:true);
        }
        
        private void StopTrimSound()
        {
            SoundManager.Instance.StopGameFx("grass_trimmer_action_loop", 0.1f);
        }
    }
}
