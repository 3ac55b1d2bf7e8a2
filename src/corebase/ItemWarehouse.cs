/*
 * Holds items; they carry no references to resolve, so resolving any of them always reports
 * success.
 */
namespace zaltanix.corebase
{
    public class ItemWarehouse : DataWarehouse<Item>
    {
        protected override bool ResolveReferences(Item model)
        {
            return true;
        }
    }
}
