/*
 * Holds buildings; they need no links, so resolving any of them always succeeds.
 */
using zaltanix.corebase;

namespace zaltanix.buildings
{
    public class BuildingWarehouse : DataWarehouse<Building>
    {
        protected override bool ResolveReferences(Building model)
        {
            return true;
        }
    }
}
