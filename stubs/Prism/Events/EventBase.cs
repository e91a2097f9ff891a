// Stand-in for Prism.Events.EventBase (Prism.Core 6), not served: the subscription list behind PubSubEvent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        /// <summary>
        /// Set by the EventAggregator; UIThread subscribers are called through it.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; set; }

        protected SubscriptionToken InternalSubscribe(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Delegate filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            if (threadOption == ThreadOption.UIThread && SynchronizationContext == null)
            {
                throw new InvalidOperationException("To use the UIThread option for subscribing, the EventAggregator must be constructed on the UI thread.");
            }
            var subscription = new Subscription
            {
                Action = new DelegateReference(action, keepSubscriberReferenceAlive),
                Filter = filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive),
                ThreadOption = threadOption,
                Token = new SubscriptionToken()
            };
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        /// <summary>
        /// Calls every live subscriber whose filter accepts the payload, each on the thread its
        /// subscription asked for; subscribers whose target was collected are dropped.
        /// </summary>
        protected void InternalPublish(params object[] arguments)
        {
            List<Subscription> live;
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => !s.Action.IsAlive || (s.Filter != null && !s.Filter.IsAlive));
                live = subscriptions.ToList();
            }
            foreach (var subscription in live)
            {
                var action = subscription.Action.Target;
                var filter = subscription.Filter == null ? null : subscription.Filter.Target;
                if (action == null || (subscription.Filter != null && filter == null))
                {
                    continue;
                }
                if (filter != null && !(bool)filter.DynamicInvoke(arguments))
                {
                    continue;
                }
                switch (subscription.ThreadOption)
                {
                    case ThreadOption.UIThread:
                        SynchronizationContext.Post(o => Invoke(action, arguments), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => Invoke(action, arguments));
                        break;
                    default:
                        Invoke(action, arguments);
                        break;
                }
            }
        }

        private static void Invoke(Delegate action, object[] arguments)
        {
            try
            {
                action.DynamicInvoke(arguments);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        public bool Contains(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                return subscriptions.Any(s => s.Token == token);
            }
        }

        protected SubscriptionToken FindToken(Delegate action)
        {
            lock (subscriptions)
            {
                var subscription = subscriptions.FirstOrDefault(s => Equals(s.Action.Target, action));
                return subscription == null ? null : subscription.Token;
            }
        }

        private class Subscription
        {
            public DelegateReference Action;
            public DelegateReference Filter;
            public ThreadOption ThreadOption;
            public SubscriptionToken Token;
        }

        /// <summary>
        /// A delegate held strongly, or through a weak reference to its target so that a
        /// subscription does not keep the subscriber alive.
        /// </summary>
        private class DelegateReference
        {
            private readonly Delegate strong;
            private readonly WeakReference weakTarget;
            private readonly MethodInfo method;
            private readonly Type delegateType;

            public DelegateReference(Delegate action, bool keepReferenceAlive)
            {
                if (keepReferenceAlive || action.Target == null)
                {
                    strong = action;
                }
                else
                {
                    weakTarget = new WeakReference(action.Target);
                    method = action.Method;
                    delegateType = action.GetType();
                }
            }

            public bool IsAlive
            {
                get { return strong != null || weakTarget.IsAlive; }
            }

            public Delegate Target
            {
                get
                {
                    if (strong != null)
                    {
                        return strong;
                    }
                    var target = weakTarget.Target;
                    return target == null ? null : Delegate.CreateDelegate(delegateType, target, method);
                }
            }
        }
    }
}
