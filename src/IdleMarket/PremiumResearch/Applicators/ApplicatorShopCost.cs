/*
 * Stores one minus level times bonus_per_level as the cost multiplier of the template's shop,
 * adding that shop's entry or replacing it.
 */
using Zaltanix.IdleMarket.Model;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorShopCost : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            _model.shopCostMultiplier[staticModel.shop] = 1f - (dynamicModel.level * staticModel.bonus_per_level);
        }
    }
}
