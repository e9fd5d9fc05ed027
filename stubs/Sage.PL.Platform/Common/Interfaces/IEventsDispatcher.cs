// Stand-in for the host platform's events dispatcher (Sage.PL.Common.Interfaces): it drops the
// subscriptions it is told of.
using System;
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces
{
    public interface IEventsDispatcher
    {
        void Unsubscribe(Guid subscriptionId);
    }

    /// <summary>
    /// Keeps the ids of the subscriptions that were dropped.
    /// </summary>
    public class EventsDispatcher : IEventsDispatcher
    {
        public List<Guid> Unsubscribed { get; } = new List<Guid>();

        public void Unsubscribe(Guid subscriptionId) => this.Unsubscribed.Add(subscriptionId);
    }
}
