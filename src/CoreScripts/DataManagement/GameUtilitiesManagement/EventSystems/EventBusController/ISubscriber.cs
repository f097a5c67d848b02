/*
 * Called by EventBus.Publish for each topic the object subscribed to.
 */
namespace CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController
{
    public interface ISubscriber
    {
        void ReceiveMessage(BaseEventBusMessage baseMessage);
    }
}
