/*
 * Registers the market scene's objects and services in the Zenject container so that [Inject]
 * fields across the scene are filled from it. The three inspector objects are handed over as they
 * are, and the rest are created by the container when first resolved. Most bindings are AsSingle,
 * so each consumer of a type shares one instance. The pool and the player model are bound under
 * ids, so injection sites must ask with the same id.
 */
using Zenject;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Calls;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PathFinding;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.IdleMarket.VIP;
using Zaltanix.Messaging;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;

namespace Zaltanix.IdleMarket.Market
{
    /// <summary>Binds the market's systems and models in the market scene's context.</summary>
    public class DIMarketInstaller : MonoInstaller
    {
        /// <summary>
        /// Scene objects, assigned in the inspector.
        /// </summary>
        public MarketSystem marketSystem;
        public UISystem uiSystem;
        public GameObjectPool gameplayPool;

        public override void InstallBindings()
        {
            Container.Bind<MarketSystem>().FromInstance(marketSystem).AsSingle();
            Container.Bind<UISystem>().FromInstance(uiSystem).AsSingle();
            // Only an injection with Id = "gameplay" matches this binding, as in
            // MarketVisualFeedbackSystem; a plain [Inject] of GameObjectPool does not.
            Container.Bind<GameObjectPool>().WithId("gameplay").FromInstance(gameplayPool).AsSingle();

            // FromResolve looks up an existing MarketGameStaticModel binding instead of creating
            // one, so the interface and the class give the same object.
            Container.Bind<IGameStaticModel>().To<MarketGameStaticModel>().FromResolve();
            // GameplaySystem injects this with the same id and loads the saved player into it.
            Container.Bind<MarketGameDynamicModel>().WithId("localplayer").AsSingle();
            Container.Bind<IWarehouse<Quest>>().To<DataWarehouse<Quest>>().AsSingle();

            Container.Bind<IMessageBus>().To<MessageBus>().AsSingle();
            // One instance answers for the class and for every interface it implements.
            Container.BindAllInterfacesAndSelf<ServerTimeController>().To<ServerTimeController>().AsSingle();
            Container.Bind<CallFactory>().AsSingle();
            // A fresh call each time it is resolved.
            Container.Bind<CallLevelUpPremium>();

            Container.Bind<QuestController>().AsSingle();
            Container.Bind<PremiumResearchController>().AsSingle();
            Container.Bind<PremiumResearchRuntimeModel>().AsSingle();
            Container.Bind<VIPSystem>().AsSingle();
            // Each Create call on CarVIPController.Factory builds a new controller from the car
            // model and view passed in, with its other dependencies injected.
            Container.BindFactory<CarModel, CarVIPView, CarVIPController, CarVIPController.Factory>();
            Container.Bind<PeopleSystem>().AsSingle();
            Container.Bind<CarSystem>().AsSingle();
            Container.Bind<CheckoutSystem>().AsSingle();
            Container.Bind<PathFindingSystem>().AsSingle();
            Container.Bind<SaveSystem>().AsSingle();
            Container.Bind<TutorialSystem>().AsSingle();
            Container.Bind<BoostersSystem>().AsSingle();
            // Built at start, so it listens for the shops built from then on.
            Container.Bind<ReviewSystem>().AsSingle().NonLazy();
        }
    }
}
