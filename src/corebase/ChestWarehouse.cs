/*
 * A warehouse of chest models that adds nothing to the base DataWarehouse.
 */
namespace zaltanix.corebase
{
    public class ChestWarehouse : DataWarehouse<ChestModel>
    {
    }
}
