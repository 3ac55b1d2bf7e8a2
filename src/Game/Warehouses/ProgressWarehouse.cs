/*
 * Holds progress definitions; they need no cross-references, so resolving any of them always
 * succeeds.
 */
using Zaltanix.Core.Game.Base.Model.Progress;
using zaltanix.corebase;

namespace Zaltanix.Game.Warehouses
{
    public class ProgressWarehouse : DataWarehouse<Progress>
    {
        protected override bool ResolveReferences(Progress model)
        {
            return true;
        }
    }
}
