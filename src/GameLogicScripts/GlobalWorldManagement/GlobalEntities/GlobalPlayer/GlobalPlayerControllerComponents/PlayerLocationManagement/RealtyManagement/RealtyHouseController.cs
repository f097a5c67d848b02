/*
 * Wraps one house template and tells whether the player's current world location is this house's
 * location, by matching location names.
 */
using GameLogicScripts.GameDataManagement.TemplateSystem;

namespace GameLogicScripts.GlobalWorldManagement.GlobalEntities.GlobalPlayer.GlobalPlayerControllerComponents.PlayerLocationManagement.RealtyManagement
{
    /// <summary>
    /// One house of the player, standing at the location its template names.
    /// </summary>
    public class RealtyHouseController
    {
        private readonly RealtyHouseTemplate _template;

        public RealtyHouseController(RealtyHouseTemplate template)
        {
            _template = template;
        }

        public RealtyHouseTemplate GetTemplate()
        {
            return _template;
        }

        public bool IsPlayerInside()
        {
            // The comparison is by name only, so two houses at the same location would both report
            // the player inside.
            return GlobalWorldController.Instance.GetCurrentPlayerLocation().Name == _template.LocationName;
        }
    }
}
