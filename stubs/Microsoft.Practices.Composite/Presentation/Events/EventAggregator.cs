// Stand-in for the Composite Application Library, written for this project: only what ProLink's code calls.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Practices.Composite.Events;

namespace Microsoft.Practices.Composite.Presentation.Events
{
    /// <summary>
    /// Keeps one instance per event type. Create it on the UI thread (the start does, in App startup):
    /// its UI context is then used for UIThread subscriptions made from other threads.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _uiContext = EventBase.AsUIContext(SynchronizationContext.Current);

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out EventBase found))
                {
                    found = new TEventType { AggregatorUIContext = _uiContext };
                    _events.Add(typeof(TEventType), found);
                }
                return (TEventType)found;
            }
        }
    }
}
