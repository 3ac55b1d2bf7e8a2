/*
 * Writes bonus_per_level times level into probabilityTwoPeopleInside with no base value, so level
 * 0 gives 0 and level 5 at 0.02 gives 0.1.
 */
using Zaltanix.IdleMarket.Model;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorFamilyMult : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            _model.probabilityTwoPeopleInside = staticModel.bonus_per_level * dynamicModel.level;
        }
    }
}
