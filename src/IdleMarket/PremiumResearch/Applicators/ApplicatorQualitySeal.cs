/*
 * Switches qualitySeal on each time it is applied, ignoring level and bonus, and never switches it
 * back off.
 */
using Zaltanix.IdleMarket.Model;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorQualitySeal : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            _model.qualitySeal = true;
        }
    }
}
