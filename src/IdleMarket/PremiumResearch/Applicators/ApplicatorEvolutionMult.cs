/*
 * Sets evolutionMultiplier to one plus level times bonus_per_level, replacing any earlier value
 * rather than adding to it.
 */
using Zaltanix.IdleMarket.Model;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorEvolutionMult : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            _model.evolutionMultiplier = 1 + (dynamicModel.level * staticModel.bonus_per_level);
        }
    }
}
