/*
 * Makes one object interactive by forwarding every interaction member, unchanged, to the
 * IBaseWorldInteractiveObject component found on ReferenceObject during Awake.
 */
using UnityEngine;
using GameLogicScripts.GameDataManagement.TemplateSystem.Items.ItemBaseManagement;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects.WorldInteractive
{
    public class BaseWorldInteractiveReference : MonoBehaviour, IBaseWorldInteractiveObject
    {
        /// <summary>
        /// Must carry an IBaseWorldInteractiveObject component when Awake runs.
        /// </summary>
        public GameObject ReferenceObject;

        #region IWorldInteractiveObject implementation

        public int InteractiveType
        {
            get { return _referenceObject.InteractiveType; }
        }
        
        #endregion
        
        private IBaseWorldInteractiveObject _referenceObject;

        private void Awake()
        {
            // Resolved once; assigning a different ReferenceObject later has no effect.
            _referenceObject = ReferenceObject.GetComponent<IBaseWorldInteractiveObject>();
        }
        
        public string GetHint(int interactionType)
        {
            return _referenceObject.GetHint(interactionType);
        }

        public void StartInteract(float coefficient = 1, int interactionType = 0, ItemBase data = null)
        {
            _referenceObject.StartInteract(coefficient, interactionType, data);
        }

        public void FinishInteract()
        {
            _referenceObject.FinishInteract();
        }

        public void CancelInteract()
        {
            _referenceObject.CancelInteract();
        }

        public float Interact(float deltaTime)
        {
            return _referenceObject.Interact(deltaTime);
        }
    }
}
