using CoreScripts.DisplayManagement.UiManagement.UiBaseControllers.WidgetsUi;
using GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.RealtyManagement;
using UnityEngine;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.PlayerPdaUi
{
    /// <summary>
    /// One house of the realty tab, shown by the location it stands at.
    /// </summary>
    public class UiRealtyItemView : UiBaseWidgetView
    {
        [SerializeField]
        private UILabel _locationNameLabel;

        public void SetHouseModel(RealtyHouseController house)
        {
            _locationNameLabel.text = Localization.Get("location-" + house.GetTemplate().LocationName);
        }
    }
}
