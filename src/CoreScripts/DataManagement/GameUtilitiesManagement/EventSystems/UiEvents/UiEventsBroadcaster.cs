using System;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents
{
    /// <summary>
    /// Hands what the game wants shown (controls mode, interaction hints and progress, log texts)
    /// to the UI that listens to UiEventPublished.
    /// </summary>
    public class UiEventsBroadcaster
    {
        public static UiEventsBroadcaster Instance { get; } = new UiEventsBroadcaster();

        public event Action<UiEventType, UiEventBase> UiEventPublished;

        public void Publish(UiEventType eventType, UiEventBase uiEvent)
        {
            UiEventPublished?.Invoke(eventType, uiEvent);
        }
    }
}
