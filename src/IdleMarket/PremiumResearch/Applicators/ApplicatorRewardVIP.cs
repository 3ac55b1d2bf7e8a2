/*
 * Sets rewardVipMultiplier to one plus level times bonus_per_level, so level 2 at 0.25 gives 1.5.
 */
using Zaltanix.IdleMarket.Model;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorRewardVIP : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            _model.rewardVipMultiplier = 1f + (dynamicModel.level * staticModel.bonus_per_level);
        }
    }
}
