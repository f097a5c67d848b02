using System.Collections.Generic;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.ModelViewEvent
{
    /// <summary>
    /// Sends a model's messages to its views in the order they subscribed; a view may unsubscribe
    /// while a message is sent.
    /// </summary>
    public class ModelViewEventBroadcaster : IModelViewEventBroadcaster
    {
        private readonly List<IModelViewSubscriber> _subscribers = new List<IModelViewSubscriber>();

        public void Subscribe(IModelViewSubscriber subscriber)
        {
            if (!_subscribers.Contains(subscriber))
            {
                _subscribers.Add(subscriber);
            }
        }

        public void Unsubscribe(IModelViewSubscriber subscriber)
        {
            _subscribers.Remove(subscriber);
        }

        public void Broadcast(string type, object body = null)
        {
            foreach (var subscriber in _subscribers.ToArray())
            {
                subscriber.OnNewMessage(this, type, body);
            }
        }
    }
}
