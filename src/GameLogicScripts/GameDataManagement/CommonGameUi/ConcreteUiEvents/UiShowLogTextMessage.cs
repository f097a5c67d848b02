using CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents;

namespace GameLogicScripts.GameDataManagement.CommonGameUi.ConcreteUiEvents
{
    /// <summary>
    /// A line of text for the on-screen log.
    /// </summary>
    public class UiShowLogTextMessage : UiEventBase
    {
        public UiShowLogTextMessage(string messageName, string text)
            : base(UiEventType.ShowLogText, messageName, text)
        {
        }
    }
}
