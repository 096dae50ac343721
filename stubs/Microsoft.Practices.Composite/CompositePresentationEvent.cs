// Stand-in for the composite application library's CompositePresentationEvent<T>: written from its callers
// (the admin's and the kiosk's event classes derive from it and subscribe/publish/unsubscribe through it).
namespace Microsoft.Practices.Composite.Presentation.Events
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Threading;

    /// <summary>
    /// An event carrying a payload of type TPayload. A subscriber is called on the publisher's
    /// thread, on the UI thread (posted through the SynchronizationContext captured when it
    /// subscribed, or the publisher's current one; run inline where there is none) or on a
    /// thread-pool thread. With keepSubscriberReferenceAlive false the event holds the subscriber
    /// only weakly, so subscribing does not keep it alive.
    /// </summary>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);
        }

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }
            var subscription = new Subscription(new DelegateReference(action, keepSubscriberReferenceAlive), filter, threadOption,
                threadOption == ThreadOption.UIThread ? SynchronizationContext.Current : null);
            return InternalSubscribe(subscription);
        }

        public virtual void Publish(TPayload payload)
        {
            InternalPublish(payload);
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            Remove(s => ((Subscription)s).Action.Matches(subscriber));
        }

        public virtual bool Contains(Action<TPayload> subscriber)
        {
            return Snapshot().Any(s => ((Subscription)s).Action.Matches(subscriber));
        }

        /// <summary>
        /// A delegate held strongly, or as a weak reference to its target plus its method.
        /// </summary>
        private sealed class DelegateReference
        {
            private readonly Action<TPayload> mStrong;
            private readonly WeakReference mTarget;
            private readonly MethodInfo mMethod;

            public DelegateReference(Action<TPayload> action, bool keepAlive)
            {
                // A static method has no target to lose, so it is always held as it is.
                if (keepAlive || action.Target == null)
                {
                    mStrong = action;
                }
                else
                {
                    mTarget = new WeakReference(action.Target);
                    mMethod = action.Method;
                }
            }

            /// <summary>
            /// The delegate, or null once its target has been collected.
            /// </summary>
            public Action<TPayload> Target
            {
                get
                {
                    if (mStrong != null)
                    {
                        return mStrong;
                    }
                    object target = mTarget.Target;
                    return target == null ? null : (Action<TPayload>)Delegate.CreateDelegate(typeof(Action<TPayload>), target, mMethod);
                }
            }

            public bool Matches(Action<TPayload> other)
            {
                if (other == null)
                {
                    return false;
                }
                if (mStrong != null)
                {
                    return mStrong.Equals(other);
                }
                return mMethod.Equals(other.Method) && ReferenceEquals(mTarget.Target, other.Target);
            }
        }

        private sealed class Subscription : ISubscription
        {
            private readonly Predicate<TPayload> mFilter;
            private readonly ThreadOption mThreadOption;
            private readonly SynchronizationContext mContext;

            public Subscription(DelegateReference action, Predicate<TPayload> filter, ThreadOption threadOption, SynchronizationContext context)
            {
                Action = action;
                mFilter = filter;
                mThreadOption = threadOption;
                mContext = context;
                Token = new SubscriptionToken();
            }

            public DelegateReference Action { get; }

            public SubscriptionToken Token { get; }

            public Action<object> GetExecutionStrategy()
            {
                Action<TPayload> action = Action.Target;
                if (action == null)
                {
                    return null;
                }
                return payload =>
                {
                    var typed = (TPayload)payload;
                    if (mFilter != null && !mFilter(typed))
                    {
                        return;
                    }
                    switch (mThreadOption)
                    {
                        case ThreadOption.UIThread:
                            SynchronizationContext context = mContext ?? SynchronizationContext.Current;
                            if (context != null)
                            {
                                context.Post(state => action((TPayload)state), typed);
                            }
                            else
                            {
                                action(typed);
                            }
                            break;
                        case ThreadOption.BackgroundThread:
                            ThreadPool.QueueUserWorkItem(state => action((TPayload)state), typed);
                            break;
                        default:
                            action(typed);
                            break;
                    }
                };
            }
        }
    }
}
