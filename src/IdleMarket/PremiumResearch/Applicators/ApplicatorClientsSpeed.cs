/*
 * Sets peopleSpeedMultiplier to one plus level times bonus_per_level, so level 0 leaves it at the
 * neutral 1.
 */
using Zaltanix.IdleMarket.Model;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorClientsSpeed : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            _model.peopleSpeedMultiplier = 1f + dynamicModel.level * staticModel.bonus_per_level;
        }
    }
}
