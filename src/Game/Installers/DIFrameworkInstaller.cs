/*
 * Registers the framework's services, models and systems with Zenject, each as a single shared
 * instance in the container this installer runs in. The kernel binding uses the instance set on
 * this component; every other type is built by the container. Two bindings carry an id
 * ("localplayer", "localUserView"), so only an injection that asks for that same id receives them.
 */
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.Kernel;
using Zaltanix.Messaging;
using zaltanix.corebase;
using zaltanix.corebase.services;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.engine;
using zaltanix.inapp;
using zaltanix.taskmanager;
using zaltanix.video;
using Zenject;

namespace Zaltanix.Game.Installers
{
	/// <summary>
	/// Binds the framework's services in the project context, so every scene's context finds them.
	/// </summary>
	public class DIFrameworkInstaller : MonoInstaller
	{
		/// <summary>
		/// Assigned in the inspector, like the colour library.
		/// </summary>
		public zaltanix.kernel.Kernel kernel;

		public override void InstallBindings()
		{
			Container.Bind<zaltanix.kernel.Kernel>().FromInstance(kernel).AsSingle();
			Container.Bind<IMessageBusGlobalSubscriber>().To<MessageBus>().AsSingle();
			// Binds SyncService under its own type and under every interface it implements, and
			// all of these resolve to the one instance.
			Container.BindAllInterfacesAndSelf<SyncService>().To<SyncService>().AsSingle();
			Container.Bind<GameSettings>().AsSingle();
			Container.Bind<Zaltanix.IdleMarket.Model.MarketGameStaticModel>().AsSingle();
			Container.Bind<TaskManager>().AsSingle();

			Container.Bind<CoreServerSettings>().AsSingle();
			Container.Bind<IWebCallEngine>().To<WebCallEngine>().AsSingle();
			Container.Bind<CallFactory>().AsSingle();
			Container.Bind<ICallUserController>().To<CallUserController>().AsSingle();
			// An injection of UserModel without Id = "localplayer" does not match this binding.
			Container.Bind<UserModel>().WithId("localplayer").AsSingle();
			Container.Bind<UserController>().AsSingle();
			Container.Bind<UserView>().WithId("localUserView").AsSingle();

			Container.Bind<IAnalyticsProvider>().To<AnalyticsProvider>().AsSingle();
			Container.Bind<IAssertionSystem>().To<AssertionSystem>().AsSingle();
			Container.Bind<IAssetProvider>().To<AssetProvider>().AsSingle();
			Container.Bind<AudioSystem>().AsSingle();
			Container.Bind<VideoAdSystem>().AsSingle();
			Container.Bind<InAppSystem>().AsSingle();
			Container.Bind<NativeInAppSystem>().AsSingle();
		}
	}
}
