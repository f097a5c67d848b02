namespace CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController
{
    /// <summary>
    /// A named message on a topic, with an optional body in CustomData. Subclasses that use the
    /// parameterless constructor set MessageType themselves.
    /// </summary>
    public class BaseEventBusMessage
    {
        public Topic MessageType { get; protected set; }
        public string MessageName { get; protected set; }
        public object CustomData { get; protected set; }

        public BaseEventBusMessage()
        {
        }

        public BaseEventBusMessage(Topic messageType, string messageName, object customData = null)
        {
            MessageType = messageType;
            MessageName = messageName;
            CustomData = customData;
        }
    }
}
