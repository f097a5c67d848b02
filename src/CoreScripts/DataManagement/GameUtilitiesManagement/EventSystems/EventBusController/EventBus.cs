/*
 * A topic-keyed publish/subscribe hub reached through one lazily created Instance. Subscribers
 * register per topic, and Publish walks a copy of that topic's list so handlers can change the
 * list during delivery.
 */
using System.Collections.Generic;

namespace CoreScripts.DataManagement.GameUtilitiesManagement.EventSystems.EventBusController
{
    /// <summary>
    /// Delivers each published message to every subscriber of its topic, in subscription order.
    /// A subscriber may subscribe or unsubscribe while a message is being delivered; a destroyed
    /// component is passed over.
    /// </summary>
    public class EventBus
    {
        private static EventBus _instance;
        public static EventBus Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new EventBus();
                }

                return _instance;
            }
        }

        private readonly Dictionary<Topic, List<ISubscriber>> _subscribers = new Dictionary<Topic, List<ISubscriber>>();

        public void Subscribe(Topic topic, ISubscriber subscriber)
        {
            // A topic's list is made on its first subscriber, and subscribing the same object
            // again is ignored.
            if (!_subscribers.ContainsKey(topic))
            {
                _subscribers.Add(topic, new List<ISubscriber>());
            }

            if (!_subscribers[topic].Contains(subscriber))
            {
                _subscribers[topic].Add(subscriber);
            }
        }

        public void Unsubscribe(Topic topic, ISubscriber subscriber)
        {
            // Unsubscribing from a topic that never had subscribers does nothing.
            if (_subscribers.ContainsKey(topic))
            {
                _subscribers[topic].Remove(subscriber);
            }
        }

        public void Publish(Topic topic, BaseEventBusMessage message)
        {
            if (_subscribers.ContainsKey(topic))
            {
                // Because a copy is walked, a subscriber removed during delivery still gets this
                // message, and one added during it waits for the next.
                foreach (var subscriber in _subscribers[topic].ToArray())
                {
                    // Unity's == reports a destroyed object as null, so only destroyed Unity
                    // objects are skipped; plain C# subscribers always receive.
                    if (!(subscriber is UnityEngine.Object component) || component != null)
                    {
                        subscriber.ReceiveMessage(message);
                    }
                }
            }
        }
    }
}
