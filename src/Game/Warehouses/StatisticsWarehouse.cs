/*
 * Holds statistic definitions; they need no cross-references, so resolving any of them always
 * succeeds.
 */
using zaltanix.corebase;
using Zaltanix.Frameworks.Statistics;

namespace Zaltanix.Game.Warehouses
{
    public class StatisticsWarehouse : DataWarehouse<Statistic>
    {
        protected override bool ResolveReferences(Statistic model)
        {
            return true;
        }
    }
}
