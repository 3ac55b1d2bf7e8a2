/*
 * Sets cashierSpeedMultiplier to one plus level times bonus_per_level, so level 3 at 0.1 gives
 * 1.3.
 */
using Zaltanix.IdleMarket.Model;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorCashierSpeed : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            _model.cashierSpeedMultiplier = 1d + (dynamicModel.level * staticModel.bonus_per_level);
        }
    }
}
