using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ItemControllers;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers
{
    /// <summary>
    /// The player's hands: the tool in hand hangs under WeaponPlacer, the item controller sets
    /// the hands' animation triggers, and the animation events go back to it.
    /// </summary>
    public class HandsController : MonoBehaviour
    {
        public Transform WeaponPlacer;

        [SerializeField]
        private Animator _animator;

        public BaseItemController ItemController { get; set; }

        public void SetAnimationTrigger(string triggerName)
        {
            _animator.SetTrigger(triggerName);
        }

        public void ResetAnimationTrigger(string triggerName)
        {
            _animator.ResetTrigger(triggerName);
        }

        /// <summary>
        /// Called by the hands' animations.
        /// </summary>
        public void OnAnimationEvent(string data)
        {
            ItemController?.OnAnimationEvent(data);
        }
    }
}
