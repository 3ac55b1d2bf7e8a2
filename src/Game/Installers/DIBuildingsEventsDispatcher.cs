using Zaltanix.Core.Game.Base.Events;
using Zenject;

namespace Zaltanix.Game.Installers
{
	/// <summary>
	/// Binds the dispatcher as itself and as its Initialize and Tick hooks.
	/// </summary>
	public class DIBuildingsEventsDispatcher : MonoInstaller
	{
		public override void InstallBindings()
		{
			Container.Bind<BuildingsEventsDispatcher>().AsSingle();
			// Each AsSingle here is a separate binding, so these may resolve to different
			// instances.
			Container.Bind<IInitializable>().To<BuildingsEventsDispatcher>().AsSingle();
			Container.Bind<ITickable>().To<BuildingsEventsDispatcher>().AsSingle();
		}
	}
}
