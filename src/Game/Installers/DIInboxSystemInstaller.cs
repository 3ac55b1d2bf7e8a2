/*
 * Creates one CoreInBoxSystem eagerly when the container starts, so it exists before anything
 * requests it.
 */
using Zaltanix.Core.Game.Base.Systems;
using Zenject;

namespace Zaltanix.Game.Installers
{
	public class DIInboxSystemInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			Container.Bind<CoreInBoxSystem>().AsSingle().NonLazy();
		}
	}
}
