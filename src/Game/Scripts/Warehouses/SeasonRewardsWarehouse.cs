/*
 * Holds season reward data; rewards reference nothing else, so resolving any of them always
 * reports success.
 */
using Zaltanix.Core.Game.Base.Model.Seasons;
using zaltanix.corebase;

namespace Zaltanix.Game.Scripts.Warehouses
{
    public class SeasonRewardsWarehouse : DataWarehouse<ISeasonReward>
    {
        protected override bool ResolveReferences(ISeasonReward model)
        {
            return true;
        }
    }
}
