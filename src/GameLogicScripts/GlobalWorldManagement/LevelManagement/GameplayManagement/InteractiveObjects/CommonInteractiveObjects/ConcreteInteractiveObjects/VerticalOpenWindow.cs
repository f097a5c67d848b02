/*
 * A window whose parts all slide up by VerticalShift on one Use and back down on the next, with
 * each tween lasting 0.75 seconds.
 */
using DG.Tweening;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.CommonInteractiveObjects.ConcreteInteractiveObjects
{
    /// <summary>
    /// Class that represents window that could be opened vertically
    /// </summary>
    public class VerticalOpenWindow: MonoBehaviour, ICommonInteractiveObject
    {
        private Vector3 _startPosition;

        private bool _isOpened;
        
        public Transform[] OpeningParts;
        public float VerticalShift = 1f;

        private void Awake()
        {
            if (OpeningParts != null && OpeningParts.Length > 0)
            {
                // Only the first part's starting height is recorded, and every part is moved to a
                // height derived from it.
                _startPosition = OpeningParts[0].localPosition;
            }
        }
        
        public void Use()
        {
            // A window with no parts ignores Use, and its open flag never changes.
            if (OpeningParts == null || OpeningParts.Length == 0)
            {
                return;
            }

            for (int i = 0; i < OpeningParts.Length; i++)
            {
                // For example, with the first part at y 2 and VerticalShift 1, opening moves every
                // part to y 3 and closing moves them back to y 2.
                OpeningParts[i].DOLocalMoveY(!_isOpened ? _startPosition.y + VerticalShift : _startPosition.y, 0.75f);
            }
            
            _isOpened = !_isOpened;
        }
    }
}
