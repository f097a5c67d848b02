namespace CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.ModelViewEvent
{
    /// <summary>
    /// A view told by its model what changed.
    /// </summary>
    public interface IModelViewSubscriber
    {
        void OnNewMessage(IModelViewEventBroadcaster model, string type, object body = null);
    }
}
