// Stand-in for the composite application library's EventBase: written from its callers (001, 006).
namespace Microsoft.Practices.Composite.Presentation.Events
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The list of subscriptions of one event type. Publishing hands the payload to every live
    /// subscription; a subscription whose subscriber has been collected is dropped on the way.
    /// </summary>
    public abstract class EventBase
    {
        internal interface ISubscription
        {
            SubscriptionToken Token { get; }

            /// <summary>
            /// The call to make for a payload, or null once the subscriber is gone.
            /// </summary>
            Action<object> GetExecutionStrategy();
        }

        private readonly List<ISubscription> mSubscriptions = new List<ISubscription>();

        internal SubscriptionToken InternalSubscribe(ISubscription subscription)
        {
            lock (mSubscriptions)
            {
                mSubscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        internal void InternalPublish(object payload)
        {
            var strategies = new List<Action<object>>();
            lock (mSubscriptions)
            {
                for (int i = mSubscriptions.Count - 1; i >= 0; i--)
                {
                    Action<object> strategy = mSubscriptions[i].GetExecutionStrategy();
                    if (strategy == null)
                    {
                        mSubscriptions.RemoveAt(i);
                    }
                    else
                    {
                        strategies.Insert(0, strategy);
                    }
                }
            }
            foreach (Action<object> strategy in strategies)
            {
                strategy(payload);
            }
        }

        internal IEnumerable<ISubscription> Snapshot()
        {
            lock (mSubscriptions)
            {
                return mSubscriptions.ToList();
            }
        }

        internal void Remove(Func<ISubscription, bool> match)
        {
            lock (mSubscriptions)
            {
                ISubscription found = mSubscriptions.FirstOrDefault(match);
                if (found != null)
                {
                    mSubscriptions.Remove(found);
                }
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            Remove(s => s.Token.Equals(token));
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            return Snapshot().Any(s => s.Token.Equals(token));
        }
    }
}
