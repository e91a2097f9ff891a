// Stand-in for Prism.Events (Prism.Core 6: IEventAggregator, EventAggregator, ThreadOption, SubscriptionToken), not served: only the members EvroVo calls.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Holds one instance of each event type. Subscribers that ask for ThreadOption.UIThread are
    /// called through the SynchronizationContext of the thread the aggregator was made on.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext syncContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                EventBase existing;
                if (!events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType { SynchronizationContext = syncContext };
                    events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    public enum ThreadOption
    {
        /// <summary>The subscriber is called on the thread that publishes.</summary>
        PublisherThread,
        /// <summary>The subscriber is called on the UI thread.</summary>
        UIThread,
        /// <summary>The subscriber is called on a thread-pool thread.</summary>
        BackgroundThread
    }

    /// <summary>
    /// Identifies one subscription, for Unsubscribe and Contains.
    /// </summary>
    public class SubscriptionToken
    {
    }
}
