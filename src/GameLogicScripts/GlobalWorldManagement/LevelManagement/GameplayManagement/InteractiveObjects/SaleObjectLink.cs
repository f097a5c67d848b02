/*
 * Forwards Price and Sell to the ISaleObject found on LinkedSaleObject, so this object can be sold
 * in place of the linked one.
 */
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects
{
    public class SaleObjectLink : MonoBehaviour, ISaleObject
    {
        public GameObject LinkedSaleObject;

        public int Price
        {
            get
            {
                return _linkedSaleObject.Price;
            }
        }
        
        private ISaleObject _linkedSaleObject;
        
        private void Awake()
        {
            // Resolved once in Awake; a missing ISaleObject is reported as an error.
            _linkedSaleObject = LinkedSaleObject.GetComponent<ISaleObject>();
            if (_linkedSaleObject == null)
                Debug.LogError("Can't find ISaleObject on " + gameObject.name);
        }
        
        public bool Sell()
        {
            return _linkedSaleObject.Sell();
        }
        
    }
}
