namespace CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.UiEvents
{
    /// <summary>
    /// A named message for the UI on one channel, with an optional body in CustomData.
    /// </summary>
    public class UiEventBase
    {
        public UiEventType MessageType { get; private set; }
        public string MessageName { get; private set; }
        public object CustomData { get; private set; }

        public UiEventBase(UiEventType messageType, string messageName, object customData = null)
        {
            MessageType = messageType;
            MessageName = messageName;
            CustomData = customData;
        }
    }
}
