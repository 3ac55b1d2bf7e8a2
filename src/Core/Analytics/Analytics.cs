using Services;

namespace Zaltanix.Core.Analytics
{
    public interface IAnalyticsProvider
    {
        void Initialize();

        void SendEvent(ResourceEvent e);
    }

    /// <summary>A change in the player's resources: gained, or spent on an item.</summary>
    public class ResourceEvent
    {
        public enum EType
        {
            Gain,
            ResourceTransaction,
        }

        public readonly EType type;
        public readonly string source;
        public readonly string itemId;
        public readonly int amount;
        public readonly string resourceId;

        public ResourceEvent(EType type, string source, string itemId, int amount, string resourceId)
        {
            this.type = type;
            this.source = source;
            this.itemId = itemId;
            this.amount = amount;
            this.resourceId = resourceId;
        }
    }

    /// <summary>Forwards the game's analytics to the analytics service.</summary>
    public class AnalyticsProvider : IAnalyticsProvider
    {
        public void Initialize()
        {
            AnalyticsService.Initialize();
        }

        public void SendEvent(ResourceEvent e)
        {
            AnalyticsService.SendResourceEvent(e.type.ToString(), e.source, e.itemId, e.amount, e.resourceId);
        }
    }
}
