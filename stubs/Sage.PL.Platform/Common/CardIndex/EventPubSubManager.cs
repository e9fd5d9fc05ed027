// Stand-in for the host platform's signal manager (Sage.PL.App.Interfaces.Services): it subscribes
// and publishes through the events of the host's IEventAggregator, so every scope reaches the
// same subscribers as a form that publishes on the aggregator.
using System;
using System.Collections.Generic;
using Prism.Events;

namespace Sage.PL.App.Interfaces.Services
{
    public enum EventPubSubScope
    {
        Global,
        GlobalEvent,
        Application,
        Process,
        Local,
        OnlyThisInstance,
        Self
    }

    public class EventPubSubManager
    {
        private readonly IEventAggregator eventAggregator;
        private readonly List<Action> unsubscriptions = new List<Action>();

        public EventPubSubManager(IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
        }

        public SubscriptionToken Subscribe<T>(Action<T> action, EventPubSubScope scope = EventPubSubScope.Global)
            => this.Subscribe(action, null, scope);

        public SubscriptionToken Subscribe<T>(Action<T> action, EventPubSubScope scope, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
            => this.Subscribe(action, null, scope, threadOption, keepSubscriberReferenceAlive);

        public SubscriptionToken Subscribe<T>(Action<T> action, Predicate<T> filter, EventPubSubScope scope = EventPubSubScope.Global,
            ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false)
        {
            var pubSubEvent = this.eventAggregator.GetEvent<PubSubEvent<T>>();
            var token = pubSubEvent.Subscribe(action, threadOption, keepSubscriberReferenceAlive, filter);
            this.unsubscriptions.Add(() => pubSubEvent.Unsubscribe(token));
            return token;
        }

        /// <summary>
        /// Drops every subscription made through this manager.
        /// </summary>
        public void Unsubscribe()
        {
            this.unsubscriptions.ForEach(unsubscribe => unsubscribe());
            this.unsubscriptions.Clear();
        }

        public void Publish<T>(T payload, EventPubSubScope scope = EventPubSubScope.Global)
            => this.eventAggregator.GetEvent<PubSubEvent<T>>().Publish(payload);
    }
}
