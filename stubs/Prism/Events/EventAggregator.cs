// Small working replacement of Prism's event aggregator (Prism.Events): typed events whose
// subscribers are called with each published payload, optionally filtered.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    /// <summary>
    /// On which thread a subscriber is called.
    /// </summary>
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    /// <summary>
    /// Identifies one subscription.
    /// </summary>
    public class SubscriptionToken
    {
    }

    /// <summary>
    /// Base of the events kept by the aggregator.
    /// </summary>
    public abstract class EventBase
    {
        /// <summary>
        /// The context of the thread the aggregator was made on; UIThread subscribers are called there.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; set; }
    }

    /// <summary>
    /// An event with a payload of type <typeparamref name="TPayload"/>.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<(SubscriptionToken Token, Action<TPayload> Action, ThreadOption Thread, Predicate<TPayload> Filter)> subscriptions =
            new List<(SubscriptionToken, Action<TPayload>, ThreadOption, Predicate<TPayload>)>();

        public SubscriptionToken Subscribe(Action<TPayload> action) => this.Subscribe(action, ThreadOption.PublisherThread, false, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive = false, Predicate<TPayload> filter = null)
        {
            var token = new SubscriptionToken();
            lock (this.subscriptions)
            {
                this.subscriptions.Add((token, action, threadOption, filter));
            }

            return token;
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (this.subscriptions)
            {
                this.subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (this.subscriptions)
            {
                this.subscriptions.RemoveAll(s => s.Action == subscriber);
            }
        }

        public void Publish(TPayload payload)
        {
            List<(SubscriptionToken Token, Action<TPayload> Action, ThreadOption Thread, Predicate<TPayload> Filter)> current;
            lock (this.subscriptions)
            {
                current = this.subscriptions.ToList();
            }

            foreach (var subscription in current.Where(s => s.Filter == null || s.Filter(payload)))
            {
                switch (subscription.Thread)
                {
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => subscription.Action(payload));
                        break;
                    case ThreadOption.UIThread when this.SynchronizationContext != null:
                        this.SynchronizationContext.Post(_ => subscription.Action(payload), null);
                        break;
                    default:
                        subscription.Action(payload);
                        break;
                }
            }
        }
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Keeps one instance of each event type.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (this.events)
            {
                if (!this.events.TryGetValue(typeof(TEventType), out EventBase existing))
                {
                    existing = new TEventType { SynchronizationContext = this.synchronizationContext };
                    this.events[typeof(TEventType)] = existing;
                }

                return (TEventType)existing;
            }
        }
    }
}
