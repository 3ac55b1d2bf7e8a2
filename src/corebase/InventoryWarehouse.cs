/*
 * Holds inventories and receives the item warehouse by injection; resolving an inventory adds no
 * links and always reports success.
 */
using Zaltanix.Core.Game.Base.Warehouses;
using Zenject;

namespace zaltanix.corebase
{
    public class InventoryWarehouse : DataWarehouse<Inventory>
    {
        [Inject]
        protected IWarehouse<Item> itemsWarehouse;

        protected override bool ResolveReferences(Inventory model)
        {
            return true;
        }
    }
}
