// Stand-in for Prism (Prism.Events): events that deliver a publication to every live subscriber,
// on the publisher's thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Prism.Events
{
    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        protected void InternalSubscribe(Delegate action, bool keepSubscriberReferenceAlive)
        {
            var subscription = new Subscription(action, keepSubscriberReferenceAlive);
            lock (_subscriptions)
                _subscriptions.Add(subscription);
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => Equals(s.GetAction(), action));
        }

        protected void InternalPublish(params object[] arguments)
        {
            List<Delegate> targets;
            lock (_subscriptions)
            {
                // Subscribers whose target was collected are dropped on the way.
                _subscriptions.RemoveAll(s => s.GetAction() == null);
                targets = _subscriptions.Select(s => s.GetAction()).Where(a => a != null).ToList();
            }
            foreach (var target in targets)
                target.DynamicInvoke(arguments);
        }

        /// <summary>
        /// Holds the subscriber strongly, or only weakly so that the subscription ends with the
        /// subscriber when it is not kept alive.
        /// </summary>
        private class Subscription
        {
            private readonly Delegate _strong;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            public Subscription(Delegate action, bool keepSubscriberReferenceAlive)
            {
                if (keepSubscriberReferenceAlive || action.Target == null)
                {
                    _strong = action;
                }
                else
                {
                    _target = new WeakReference(action.Target);
                    _method = action.Method;
                    _delegateType = action.GetType();
                }
            }

            public Delegate GetAction()
            {
                if (_strong != null)
                    return _strong;
                var target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public void Subscribe(Action action) => Subscribe(action, false);

        /// <summary>
        /// Returns nothing; Prism returns a SubscriptionToken and offers thread options and
        /// filters.
        /// </summary>
        public void Subscribe(Action action, bool keepSubscriberReferenceAlive)
        {
            InternalSubscribe(action, keepSubscriberReferenceAlive);
        }

        public void Unsubscribe(Action action) => InternalUnsubscribe(action);

        public void Publish() => InternalPublish();
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action) => Subscribe(action, false);

        public void Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            InternalSubscribe(action, keepSubscriberReferenceAlive);
        }

        public void Unsubscribe(Action<TPayload> action) => InternalUnsubscribe(action);

        public void Publish(TPayload payload) => InternalPublish(payload);
    }
}
