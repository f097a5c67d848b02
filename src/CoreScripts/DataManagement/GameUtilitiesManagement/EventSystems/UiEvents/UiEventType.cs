namespace CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents
{
    /// <summary>
    /// The channels of the UiEventsBroadcaster.
    /// </summary>
    public enum UiEventType
    {
        UiModeChange,
        InteractWithObject,
        ShowLogText
    }
}
