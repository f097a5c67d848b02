/*
 * A door that swings about its local Y axis with a half-second tween each time Use is called. It
 * opens away from the player, closes back to its rest angle and plays a sound for each change.
 */
using CoreScripts.SoundManagement;
using DG.Tweening;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.CommonInteractiveObjects.ConcreteInteractiveObjects
{
    /// <summary>
    /// Class that represents door, that could rotate around
    /// </summary>
    public class RotatingDoor : MonoBehaviour, ICommonInteractiveObject
    {
        public bool LeftToRight;

        private Transform _cachedTransform;
        private bool _isOpened;
        private string _currentKeySoundName;

        private void Awake()
        {
            _cachedTransform = transform;
            // Unity's integer Random.Range excludes the upper bound, so each door picks
            // "door_key_1" or "door_key_2" once, in Awake.
            _currentKeySoundName = "door_key_" + Random.Range(1, 3);
        }
        
        public void Use()
        {
            var eulerAngles = _cachedTransform.localRotation.eulerAngles;
            // Closing returns to 180 degrees when LeftToRight is set and to 0 otherwise; only the
            // Y angle changes.
            eulerAngles.y = _isOpened ? (LeftToRight ? 180f : 0f) : GetOpenAngleForPlayer();
            _cachedTransform.DOLocalRotate(eulerAngles, 0.5f);

            _isOpened = !_isOpened;
            // The flag has already been flipped here, so the key sound plays on opening and
            // "install_furniture" plays on closing.
            SoundManager.Instance.PlayGameFxForced(!_isOpened ? "install_furniture" : _currentKeySoundName);
        }

        private float GetOpenAngleForPlayer()
        {
            const float acceptedAngle = 90f;
            const float openAngle = -acceptedAngle;
            
            // The vector runs from the player to the door. An angle above 90 degrees to the door's
            // forward means the player stands on the forward side, which gives +90, otherwise -90.
            // For example, a player straight in front gives 180 degrees and therefore +90.
            float openAngleForPlayer = Vector3.Angle(_cachedTransform.position - LevelManager.Instance.GameplayManager.Player.CachedTransform.position,
                                                     _cachedTransform.forward) > acceptedAngle 
                ? acceptedAngle 
                : openAngle;

            // LeftToRight mirrors the swing, so +90 becomes -90 and -90 becomes +90.
            openAngleForPlayer *= LeftToRight ? -1 : 1;

            return openAngleForPlayer;
        }
    }
}
