/*
 * Sets salaryReduction to one minus level times bonus_per_level, so the factor falls as level
 * rises: level 5 at 0.04 gives 0.8.
 */
using Zaltanix.IdleMarket.Model;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorSalaryCost : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            _model.salaryReduction = 1f - (dynamicModel.level * staticModel.bonus_per_level);
        }
    }
}
