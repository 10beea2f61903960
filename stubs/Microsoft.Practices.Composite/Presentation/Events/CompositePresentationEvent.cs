// Stand-in for the Composite Application Library, written for this project: only what ProLink's code calls.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Practices.Composite.Events;

namespace Microsoft.Practices.Composite.Presentation.Events
{
    /// <summary>
    /// An event carrying a <typeparamref name="TPayload"/>. ProLink declares its events as empty subclasses
    /// and gets them from the aggregator.
    /// </summary>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        private sealed class Subscription
        {
            public DelegateReference Action;
            public DelegateReference Filter;
            public ThreadOption ThreadOption;
            public SynchronizationContext UIContext;
            public bool IsAlive => Action.IsAlive && (Filter == null || Filter.IsAlive);
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        /// <summary>
        /// Subscribes <paramref name="action"/>. With <paramref name="keepSubscriberReferenceAlive"/> false the
        /// handler's object is held weakly (see <see cref="DelegateReference"/>) and the subscription ends when it
        /// is collected; true holds it until <see cref="Unsubscribe"/>. <paramref name="filter"/>, when given, is
        /// asked on the publishing thread whether this subscriber gets the payload. UIThread handlers go to the UI
        /// context of the subscribing thread, else to the aggregator's, else they are called directly.
        /// </summary>
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread,
                              bool keepSubscriberReferenceAlive = false, Predicate<TPayload> filter = null)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var subscription = new Subscription
            {
                Action = new DelegateReference(action, keepSubscriberReferenceAlive),
                Filter = filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive),
                ThreadOption = threadOption,
                UIContext = threadOption != ThreadOption.UIThread ? null
                          : AsUIContext(SynchronizationContext.Current) ?? AggregatorUIContext,
            };
            lock (_subscriptions) _subscriptions.Add(subscription);
        }

        /// <summary>Removes every subscription of <paramref name="subscriber"/> (same method on the same object).</summary>
        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Action.Refers(subscriber));
        }

        /// <summary>Hands <paramref name="payload"/> to each live subscriber whose filter accepts it.</summary>
        public void Publish(TPayload payload)
        {
            Subscription[] current;
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => !s.IsAlive);
                current = _subscriptions.ToArray();
            }

            foreach (Subscription subscription in current)
            {
                var action = (Action<TPayload>)subscription.Action.Resolve();
                if (action == null) continue;
                if (subscription.Filter != null)
                {
                    var filter = (Predicate<TPayload>)subscription.Filter.Resolve();
                    if (filter == null || !filter(payload)) continue;
                }

                switch (subscription.ThreadOption)
                {
                    case ThreadOption.UIThread when subscription.UIContext != null:
                        subscription.UIContext.Post(_ => action(payload), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        ThreadPool.QueueUserWorkItem(_ => action(payload));
                        break;
                    default:
                        action(payload);
                        break;
                }
            }
        }
    }
}
