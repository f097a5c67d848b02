/*
 * A sliding door that moves along its local X axis between its starting position and that position
 * plus HorizontalShift. It switches direction on each Use with a 0.75-second eased tween.
 */
using DG.Tweening;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.CommonInteractiveObjects.ConcreteInteractiveObjects
{
    /// <summary>
    /// Class that represents sliding door, that could be opened and closed
    /// </summary>
    public class SlidingDoor : MonoBehaviour, ICommonInteractiveObject
    {
        private Vector3 _startPosition;

        private Transform _cachedTransform;
        private bool _isOpened;
        
        public float HorizontalShift;
        
        private void Awake()
        {
            _cachedTransform = transform;
            // Whatever local position the door has at Awake counts as closed.
            _startPosition = _cachedTransform.localPosition;
        }
        
        public void Use()
        {
            // Only X is tweened, so Y and Z keep their current values.
            _cachedTransform.DOLocalMoveX(!_isOpened ? _startPosition.x + HorizontalShift : _startPosition.x, 0.75f)
                            .SetEase(Ease.InOutQuad);
            
            _isOpened = !_isOpened;
        }
    }
}
