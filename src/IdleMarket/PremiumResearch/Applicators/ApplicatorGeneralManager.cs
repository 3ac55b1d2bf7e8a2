/*
 * Turns generalManagerAvailable on each time it is applied; the level and bonus are not read, so
 * any level unlocks it.
 */
using Zaltanix.IdleMarket.Model;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorGeneralManager : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            _model.generalManagerAvailable = true;
        }
    }
}
