// Stand-in for the composite application library's EventAggregator: written from its callers (001, 006).
namespace Microsoft.Practices.Composite.Presentation.Events
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Practices.Composite.Events;

    /// <summary>
    /// Keeps one instance of each event type; the first GetEvent of a type creates it.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> mEvents = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (mEvents)
            {
                EventBase existing;
                if (!mEvents.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType();
                    mEvents[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }
}
