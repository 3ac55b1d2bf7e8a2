/*
 * A small synchronous publish/subscribe bus. Handlers are stored per event type in a dictionary,
 * and Notify looks up the list for the event's runtime type and calls each handler directly,
 * before returning. The same class also serves the application-wide bus through
 * IMessageBusGlobalSubscriber.
 */
using System;
using System.Collections.Generic;

namespace Zaltanix.Messaging
{
    public interface IMessageBusEvent
    {
    }

    public interface IMessageBus
    {
        void Subscribe<T>(Action<IMessageBusEvent> handler) where T : IMessageBusEvent;

        void UnSubscribe<T>(Action<IMessageBusEvent> handler) where T : IMessageBusEvent;

        void Notify(IMessageBusEvent e);
    }

    /// <summary>
    /// Synchronous bus keyed by event type: Notify calls, in subscription order, the handlers
    /// subscribed to the event's runtime type.
    /// </summary>
    public class MessageBus : IMessageBus, Zaltanix.Kernel.IMessageBusGlobalSubscriber
    {
        /// <summary>
        /// A list is created on the first Subscribe for a type and is never removed, even when
        /// UnSubscribe empties it.
        /// </summary>
        private readonly Dictionary<Type, List<Action<IMessageBusEvent>>> _handlers = new Dictionary<Type, List<Action<IMessageBusEvent>>>();

        /// <summary>
        /// There is no duplicate check: subscribing the same handler twice makes it run twice per
        /// Notify.
        /// </summary>
        public void Subscribe<T>(Action<IMessageBusEvent> handler) where T : IMessageBusEvent
        {
            if (!_handlers.TryGetValue(typeof(T), out List<Action<IMessageBusEvent>> handlers))
            {
                handlers = new List<Action<IMessageBusEvent>>();
                _handlers[typeof(T)] = handlers;
            }
            handlers.Add(handler);
        }

        public void UnSubscribe<T>(Action<IMessageBusEvent> handler) where T : IMessageBusEvent
        {
            if (_handlers.TryGetValue(typeof(T), out List<Action<IMessageBusEvent>> handlers))
            {
                // List.Remove drops only the first equal delegate, so a handler subscribed twice
                // needs two calls.
                handlers.Remove(handler);
            }
        }

        public void Notify(IMessageBusEvent e)
        {
            // Matches the exact runtime type: a handler subscribed to a base type or an interface
            // is not called for a derived event.
            if (_handlers.TryGetValue(e.GetType(), out List<Action<IMessageBusEvent>> handlers))
            {
                // Iterates a copy, so handlers may subscribe or unsubscribe during dispatch
                // without breaking the loop; such changes apply from the next Notify.
                foreach (Action<IMessageBusEvent> handler in handlers.ToArray())
                {
                    handler(e);
                }
            }
        }
    }
}

namespace Zaltanix.Kernel
{
    /// <summary>The application-wide bus (the project context's), beside each scene's IMessageBus.</summary>
    public interface IMessageBusGlobalSubscriber : Zaltanix.Messaging.IMessageBus
    {
    }
}
