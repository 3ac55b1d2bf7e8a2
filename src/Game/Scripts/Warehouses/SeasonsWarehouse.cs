/*
 * Holds seasons, and while resolving each season attaches rewards from the injected reward
 * warehouse by matching their ids against the season's prize prefix.
 */
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.corebase;
using Zenject;

namespace Zaltanix.Game.Scripts.Warehouses
{
	public class SeasonsWarehouse : DataWarehouse<ISeason>
	{
		[Inject]
		private IWarehouse<ISeasonReward> _rewardsWarehouse;

		protected override bool ResolveReferences(ISeason model)
		{
			foreach (var reward in _rewardsWarehouse)
			{
				// The match is a substring test, not a prefix test: with PrizesPrefix "S1_", both
				// "S1_gold" and "XS1_gold" match, and an empty prefix matches every reward.
				// HasReward stops repeat resolution from adding the same reward twice.
				if (reward.Id.Contains(model.PrizesPrefix) && !model.HasReward(reward))
				{
					model.AddReward(reward);
				}
			}
			return true;
		}
	}
}
