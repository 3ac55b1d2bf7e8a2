/*
 * Exposes the ColorLibrary assigned in the Inspector field as the single IColorLibrary; the
 * container does not create one itself.
 */
using Zaltanix.Core.Game.Utils;
using zaltanix.corebase;
using Zenject;

namespace Zaltanix.Game.Installers
{
	public class DIColorLibraryInstaller : MonoInstaller
	{
		public ColorLibrary colorLibrary;
		public override void InstallBindings()
		{
			Container.Bind<IColorLibrary>().To<ColorLibrary>().FromInstance(this.colorLibrary)
				.AsSingle();
		}
	}
}
