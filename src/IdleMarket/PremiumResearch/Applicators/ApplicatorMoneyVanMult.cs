/*
 * Sets moneyVanMultiplier to one plus level times bonus_per_level, then posts a
 * MoneyVanPremiumPurchasedEvent on the global message bus.
 */
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using Zenject;
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorMoneyVanMult : ApplicatorBase
    {
        [Inject] private MarketSystem _marketSystem;
        [Inject] private IMessageBusGlobalSubscriber _messageBus;

        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            _model.moneyVanMultiplier = 1f + (dynamicModel.level * staticModel.bonus_per_level);
            // The event goes out on every Apply, including each RefreshAll pass, so subscribers
            // also receive it when saved levels are reapplied.
            _messageBus.Notify(new MoneyVanPremiumPurchasedEvent());
        }
    }
}
