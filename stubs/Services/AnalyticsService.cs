// Stand-in for the analytics service: it records whether it was started and the resource events
// it is sent, so tests can read them; nothing leaves the program.
using System.Collections.Generic;
using UnityEngine;

namespace Services
{
    public static class AnalyticsService
    {
        private static readonly List<AnalyticsResourceEvent> _events = new List<AnalyticsResourceEvent>();

        static AnalyticsService()
        {
            Engine.Resetting += () =>
            {
                Initialized = false;
                _events.Clear();
            };
        }

        public static bool Initialized { get; private set; }

        public static IReadOnlyList<AnalyticsResourceEvent> Events => _events;

        public static void Initialize()
        {
            Initialized = true;
        }

        public static void SendResourceEvent(string flow, string source, string itemId, int amount, string resourceId)
        {
            _events.Add(new AnalyticsResourceEvent(flow, source, itemId, amount, resourceId));
        }
    }

    public class AnalyticsResourceEvent
    {
        public AnalyticsResourceEvent(string flow, string source, string itemId, int amount, string resourceId)
        {
            Flow = flow;
            Source = source;
            ItemId = itemId;
            Amount = amount;
            ResourceId = resourceId;
        }

        public string Flow { get; }

        public string Source { get; }

        public string ItemId { get; }

        public int Amount { get; }

        public string ResourceId { get; }
    }
}
