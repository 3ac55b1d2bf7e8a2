/*
 * Registers the building types: Building as a new instance per request, the installer-owned
 * BuildingsController as the single shared instance, and one BuildingSystem.
 */
using Zenject;

namespace zaltanix.buildings
{
    public class DIBuildingInstaller : MonoInstaller<DIBuildingInstaller>
    {
        BuildingsController _buildings = new BuildingsController();

        public override void InstallBindings()
        {
            Container.Bind<Building>();
            Container.Bind<BuildingsController>().FromInstance(_buildings).AsSingle();
            Container.Bind<BuildingSystem>().AsSingle();
        }
    }
}
