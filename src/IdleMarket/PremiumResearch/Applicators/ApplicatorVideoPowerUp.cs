/*
 * Sets maxVideoPowerUp to level times bonus_per_level rounded down, so level 3 at 0.5 gives 1.5,
 * which is stored as 1.
 */
using Zaltanix.IdleMarket.Model;
using UnityEngine;
using Zaltanix.IdleMarket.Videos.Model;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    public class ApplicatorVideoPowerUp : ApplicatorBase
    {
        public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
        {
            _model.maxVideoPowerUp = Mathf.FloorToInt(dynamicModel.level * staticModel.bonus_per_level);
        }
    }
}
