/*
 * Sets cashierCostMultiplier to one minus level times bonus_per_level, so level 4 at 0.05 gives
 * 0.8.
 */
using Zaltanix.IdleMarket.Model;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorCashierCost : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            _model.cashierCostMultiplier = 1f - (dynamicModel.level * staticModel.bonus_per_level);
        }
    }
}
