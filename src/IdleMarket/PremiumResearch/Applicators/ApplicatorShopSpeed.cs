/*
 * Computes one minus level times bonus_per_level as a shop's speed multiplier, stores it under the
 * template's shop key and asks the market to redraw that zone.
 */
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zenject;
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorShopSpeed : ApplicatorBase
    {
        [Inject] private MarketSystem _marketSystem;

        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            var speed = 1f - (dynamicModel.level * staticModel.bonus_per_level);

            // A result of zero or less, such as level 10 at 0.1, is rejected and the shop keeps
            // its previous multiplier.
            if (speed <= 0)
            {
                Debug.LogError("Setting shop speed below 0, this is an error");
                return;
            }

            _model.shopSpeedMultiplier[staticModel.shop] = speed;
            
            // The zone is only redrawn when injection supplied a MarketSystem.
            if (_marketSystem != null)
            {
                _marketSystem.RefreshZoneVisuals(staticModel.shop);
            }
        }
    }
}
