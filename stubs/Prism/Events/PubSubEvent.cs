// Stand-in for Prism.Events.PubSubEvent and PubSubEvent<TPayload> (Prism.Core 6), not served: only the members EvroVo calls.
using System;

namespace Prism.Events
{
    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption)
        {
            return InternalSubscribe(action, threadOption, false, null);
        }

        public void Publish()
        {
            InternalPublish();
        }

        public void Unsubscribe(Action subscriber)
        {
            Unsubscribe(FindToken(subscriber));
        }

        public bool Contains(Action subscriber)
        {
            return FindToken(subscriber) != null;
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        /// <summary>
        /// The filter runs on the publisher's thread; the subscriber is called only when it returns true.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            return InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive, filter);
        }

        public void Publish(TPayload payload)
        {
            InternalPublish(new object[] { payload });
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            Unsubscribe(FindToken(subscriber));
        }

        public bool Contains(Action<TPayload> subscriber)
        {
            return FindToken(subscriber) != null;
        }
    }
}
