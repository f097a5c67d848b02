namespace CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.ModelViewEvent
{
    /// <summary>
    /// A model that tells its subscribed views what changed.
    /// </summary>
    public interface IModelViewEventBroadcaster
    {
        void Subscribe(IModelViewSubscriber subscriber);

        void Unsubscribe(IModelViewSubscriber subscriber);
    }
}
