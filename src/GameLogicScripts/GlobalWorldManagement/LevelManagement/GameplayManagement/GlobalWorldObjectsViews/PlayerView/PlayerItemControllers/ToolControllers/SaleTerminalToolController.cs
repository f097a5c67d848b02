using CoreScripts.DataManagement.GameUtilitiesManagement.ShopManagement;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.InteractiveObjects;
using UnityEngine;

namespace GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerItemControllers.ToolControllers
{
    /// <summary>
    /// The sale terminal: sells the placed item in view and pays its price into the wallet.
    /// </summary>
    public class SaleTerminalToolController : ToolBaseController
    {
        public void SaleObject()
        {
            if (!PlayerWorldInteractionController.RaycastInCenterCameraIgnorePlayer(out RaycastHit hit) || hit.collider == null)
            {
                return;
            }

            var saleObject = hit.collider.gameObject.GetComponent<ISaleObject>();
            if (saleObject == null)
            {
                return;
            }

            // Selling removes the object, so its price is read first.
            int price = saleObject.Price;
            if (saleObject.Sell())
            {
                HardCurrency.Instance.AddAmount(price);
            }
        }
    }
}
