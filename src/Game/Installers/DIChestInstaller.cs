/*
 * Registers ChestSystem as one shared instance under its own type and every interface it
 * implements, plus a ChestFactory that builds new ChestModel objects.
 */
using zaltanix.chests;
using zaltanix.corebase;
using zaltanix.corebase.consumable;
using Zenject;

namespace Zaltanix.Game.Installers
{
	public class DIChestInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			Container.BindAllInterfacesAndSelf<ChestSystem>().To<ChestSystem>().AsSingle();

			Container.BindFactory<ChestModel, ChestFactory>().To<ChestModel>();
		}
	}
}
