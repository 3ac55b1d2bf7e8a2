/*
 * Message-bus events for market changes. Each event carries only the values given to its
 * constructor, exposed through read-only getters. Events with no members signal by their type
 * alone. Nothing in this file raises or handles them.
 */
using Zaltanix.IdleMarket.Generators;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    public class GameStartedEvent : IMessageBusEvent
    {
    }

    public class ShopBuildEvent : IMessageBusEvent
    {
        public ShopBuildEvent(GeneratorController generator)
        {
            Generator = generator;
        }

        public GeneratorController Generator { get; }
    }

    public class HireEmployeeEvent : IMessageBusEvent
    {
        public HireEmployeeEvent(GeneratorController generator)
        {
            Generator = generator;
        }

        public GeneratorController Generator { get; }
    }

    /// <summary>
    /// Takes the base zone type, so it can carry a shop or a checkout, along with the level
    /// reached.
    /// </summary>
    public class ProductUpgradedEvent : IMessageBusEvent
    {
        public ProductUpgradedEvent(GeneratorControllerBase generator, int newLevel)
        {
            Generator = generator;
            NewLevel = newLevel;
        }

        public GeneratorControllerBase Generator { get; }

        public int NewLevel { get; }
    }

    /// <summary>
    /// Carries the zone's model rather than its controller, plus the index of the product now
    /// shown.
    /// </summary>
    public class ShopProductChangedEvent : IMessageBusEvent
    {
        public ShopProductChangedEvent(GeneratorModel generator, int productIndex)
        {
            Generator = generator;
            ProductIndex = productIndex;
        }

        public GeneratorModel Generator { get; }

        public int ProductIndex { get; }
    }

    public class ParkingMarketingUpgradedEvent : IMessageBusEvent
    {
        public ParkingMarketingUpgradedEvent(int newLevel)
        {
            NewLevel = newLevel;
        }

        public int NewLevel { get; }
    }

    public class ParkingUpgradedEvent : IMessageBusEvent
    {
    }

    /// <summary>
    /// Carries both the amount of this change and a total, so subscribers get both values without
    /// querying the market.
    /// </summary>
    public class MoneyAddedEvent : IMessageBusEvent
    {
        public MoneyAddedEvent(double added, double total)
        {
            Added = added;
            Total = total;
        }

        public double Added { get; }

        public double Total { get; }
    }

    public class MarketEvolvedEvent : IMessageBusEvent
    {
        public MarketEvolvedEvent(int evolution)
        {
            Evolution = evolution;
        }

        public int Evolution { get; }
    }

    public class MoneyVanPremiumPurchasedEvent : IMessageBusEvent
    {
    }
}
