using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;
using GameLogicScripts.GlobalWorldManagement.LevelManagement.GameplayManagement.GlobalWorldObjectsViews.PlayerView.PlayerUi.PlayerHUD;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.ConcreteUiEvents
{
    /// <summary>
    /// Tells the HUD which controls the item in hand needs.
    /// </summary>
    public class UiModeChangeMessage : UiEventBase
    {
        public UiModeChangeMessage(string messageName, PlayerControlsMode controlsMode)
            : base(UiEventType.UiModeChange, messageName, controlsMode)
        {
        }
    }
}
