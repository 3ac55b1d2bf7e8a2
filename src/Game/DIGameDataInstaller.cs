/*
 * Registers the game's data models with Zenject and defines the concrete model classes that close
 * the generic base models over this game's submodel types. The static model is one eagerly created
 * singleton, reached either as GameStaticModel or as IGameStaticModel. The dynamic model has an
 * eagerly created "localplayer" singleton, reached under that id as the class or as
 * IGameDynamicModel. Unnamed requests for the dynamic model build a new model each time.
 */
using zaltanix.buildings;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.coreserver.friends;
using Zaltanix.Core.Game.Base.Model.IncrementalSales;
using Zaltanix.Core.Game.Base.Model.Inbox;
using Zaltanix.Core.Game.Base.Model.MarketUpgrades;
using Zaltanix.Core.Game.Base.Model.Progress;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Model.Statistics;

namespace Zaltanix.Game
{
    using Zenject;

    public class DIGameDataInstaller : MonoInstaller
    {
        public override void InstallBindings()
        {
            Container.Bind<zaltanix.corebase.IGameStaticModel>().To<GameStaticModel>().FromResolve();
            // NonLazy builds it when the container finishes installing, instead of on first
            // request.
            Container.Bind<GameStaticModel>().AsSingle().NonLazy();

            Container.Bind<GameDynamicModel>().WithId("localplayer").AsSingle().NonLazy();
            // No scope is given, so Zenject's default transient scope applies: each unnamed
            // resolve creates a separate GameDynamicModel, distinct from the "localplayer" one.
            Container.Bind<GameDynamicModel>();

            // Resolves the concrete "localplayer" binding, so both share the one model.
            Container.Bind<zaltanix.corebase.IGameDynamicModel>().WithId("localplayer").To<GameDynamicModel>().FromResolve("localplayer").NonLazy();

            // Resolves the unnamed transient binding above, so every unnamed IGameDynamicModel
            // request also gets a fresh model.
            Container.Bind<zaltanix.corebase.IGameDynamicModel>().To<GameDynamicModel>().FromResolve();
        }
    }

    /// <summary>
    /// Adds no members; it names the single concrete closed type that the bindings above use.
    /// </summary>
    public class GameStaticModel : GameStaticModel<zaltanix.corebase.InAppStaticModel, zaltanix.corebase.InGameStaticModel, zaltanix.resources.ResourceStaticModel, CharacterStaticModel, zaltanix.corebase.LevelingStaticModel, zaltanix.corebase.ItemStaticModel, BuildingStaticModel, zaltanix.corebase.InventoryStaticModel, zaltanix.corebase.ConfigurationStaticModel, zaltanix.corebase.GachaSpinStaticModel, zaltanix.corebase.BundleModel, Zaltanix.Core.Game.Arenas.ArenaStaticModel, QuestStaticModel, QuestGroupStaticModel>
    {

    }

    public class GameDynamicModel : GameDynamicModel<PlayerDynamicModel, CharacterDynamicModel, zaltanix.corebase.ItemDynamicModel, zaltanix.buildings.BuildingDynamicModel, InventoryDynamicModel, ProgressDynamicModel, QuestDynamicModel, QuestGroupDynamicModel, StatisticsDynamicModel, InBoxModel, SaleDynamicModel, IncrementalSaleDynamicModel, FriendModel, SuggestedFriendsModel>
    {

    }
}
