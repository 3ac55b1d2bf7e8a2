using System;
using System.Collections.Generic;
using System.Linq;
using IdleMarket.Example;
using Services;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zaltanix.Core.Game.Authentication;
using Zaltanix.Core.Game.Base.Events;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Frameworks.Achievements.Model;
using Zaltanix.Frameworks.Achievements.Systems;
using Zaltanix.Game;
using Zaltanix.Game.Installers;
using Zaltanix.Game.Scripts.Task;
using Zaltanix.Game.Scripts.Warehouses;
using Zaltanix.IdleMarket.VIP.Calls;
using zaltanix.coreserver.calls;
using zaltanix.authentication;
using zaltanix.buildings;
using zaltanix.chests;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.game.Achievements;
using zaltanix.ranking;
using zaltanix.taskmanager;
using Zenject;

namespace IdleMarket.Tests
{
    public class FrameworkTests : GameTest
    {
        /// <summary>A scene holding a context with these installers, loaded and run for a frame.</summary>
        private static DiContainer LoadScene(params Type[] installers)
        {
            SceneManager.Register("Test", () =>
            {
                var context = new GameObject("SceneContext").AddComponent<SceneContext>();
                foreach (Type type in installers)
                {
                    var installer = (MonoInstaller)new GameObject(type.Name).AddComponent(type);
                    if (installer is DIColorLibraryInstaller colors)
                    {
                        colors.colorLibrary = new GameObject("Colors").AddComponent<ColorLibrary>();
                        colors.colorLibrary.colors.Add(new ColorLibrary.NamedColor { name = "researchGoldLabel", color = Color.yellow });
                    }
                    context.Installers.Add(installer);
                }
            });
            SceneManager.LoadScene(0);
            Engine.RunFrame(0.1f);
            return UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
        }

        [Fact]
        public void DataAndRankingInstallersShareWhatTheirCommentsSay()
        {
            DiContainer c = LoadScene(typeof(DIGameDataInstaller), typeof(DIRankingInstaller));

            Assert.Same(c.Resolve<GameStaticModel>(), c.Resolve<IGameStaticModel>());
            Assert.Same(c.Resolve<GameDynamicModel>("localplayer"), c.Resolve<GameDynamicModel>("localplayer"));
            Assert.NotSame(c.Resolve<GameDynamicModel>(), c.Resolve<GameDynamicModel>());
            Assert.NotSame(c.Resolve<GameDynamicModel>("localplayer"), c.Resolve<IGameDynamicModel>("localplayer"));
            Assert.IsType<GameDynamicModel>(c.Resolve<IGameDynamicModel>());
            Assert.Same(c.Resolve<RankingController>(), c.Resolve<IRankingController>());
            Assert.Contains("gems", c.Resolve<GameStaticModel>().resources.Keys);
        }

        [Fact]
        public void ServiceInstallersBindTheirSystems()
        {
            DiContainer c = LoadScene(typeof(DIBuildingsEventsDispatcher), typeof(DIChestInstaller), typeof(DIColorLibraryInstaller),
                typeof(DIInboxSystemInstaller), typeof(DIAuthenticationSystemInstaller), typeof(DIBuildingInstaller));
            Assert.Contains("#Inbox# Inbox system ready", Engine.Logs);
            Engine.Wait(0.3f);

            var ticked = (BuildingsEventsDispatcher)c.ResolveAll<ITickable>().Single();
            Assert.True(((BuildingsEventsDispatcher)c.ResolveAll<IInitializable>().First()).IsInitialized);
            Assert.Equal(4, ticked.Ticks);

            var factory = c.Resolve<ChestFactory>();
            Assert.NotSame(factory.Create(), factory.Create());
            Assert.Contains(c.Resolve<ChestSystem>(), c.ResolveAll<IInitializable>());

            Assert.Equal(Color.yellow.ToString(), c.Resolve<IColorLibrary>().GetAssociatedColor("researchGoldLabel").ToString());
            Assert.IsType<AndroidAuthenticationSystem>(c.Resolve<IAuthenticationSystem>());
            Assert.NotSame(c.Resolve<Building>(), c.Resolve<Building>());
            Assert.Same(c.Resolve<BuildingsController>(), c.Resolve<BuildingsController>());
            Assert.Same(c.Resolve<BuildingSystem>(), c.Resolve<BuildingSystem>());
        }

        [Fact]
        public void AchievementInstallerMapsAndroidNamesAndReportsUnlocks()
        {
            DiContainer c = LoadScene(typeof(DiAchievementSystemInstallerExampe));
            var ids = c.Resolve<IAchievementsContainer>();
            Assert.Equal("<GooglePlay Achievement Id FISH>", ids.GetAchivementNativeId("FISH"));
            Assert.Equal("", ids.GetAchivementNativeId("PARKING"));

            var achievements = c.Resolve<IAchievementSystem>();
            achievements.Unlock("BAKERY");
            achievements.Unlock("PARKING");
            achievements.Unlock("BAKERY");

            Assert.True(achievements.IsUnlocked("BAKERY") && achievements.IsUnlocked("PARKING"));
            Assert.Equal(new[] { "<GooglePlay Achievement Id BAKERY>" }, Social.Completed);
        }

        private class Season : ISeason
        {
            public readonly List<ISeasonReward> Rewards = new List<ISeasonReward>();
            public string PrizesPrefix { get; set; }
            public bool HasReward(ISeasonReward reward) => Rewards.Contains(reward);
            public void AddReward(ISeasonReward reward) => Rewards.Add(reward);
        }

        private class Reward : ISeasonReward
        {
            public string Id { get; set; }
        }

        [Fact]
        public void WarehousesResolveTheirReferences()
        {
            var c = new DiContainer();
            c.Bind<IWarehouse<Character>>().To<CharacterWarehouse>().AsSingle();
            c.Bind<IWarehouse<ISeasonReward>>().To<SeasonRewardsWarehouse>().AsSingle();
            var characters = (CharacterWarehouse)c.Resolve<IWarehouse<Character>>();
            var hero = new Character(new CharacterStaticModel { evolution_target = "HERO_2" });
            var lost = new Character(new CharacterStaticModel { evolution_target = "NOBODY" });
            var top = new Character(new CharacterStaticModel());
            characters.Load(new Dictionary<string, Character> { ["HERO_1"] = hero, ["LOST"] = lost, ["HERO_2"] = top });
            Assert.Same(top, hero.EvolutionTarget);
            Assert.Null(lost.EvolutionTarget);
            Assert.Single(Engine.Logs, l => l.Contains("could not resolve") && l.Contains("LOST"));

            var players = new PlayerWarehouse();
            c.Inject(players);
            var player = new Player(new PlayerDynamicModel { ownedCharactersId = new[] { "HERO_1", "GONE", "HERO_2" } });
            players.Load(new Dictionary<string, Player> { ["me"] = player });
            Assert.Equal(new[] { hero, top }, player.OwnedCharacters);
            Assert.Contains(Engine.Logs, l => l.Contains("PlayerWarehouse") && l.Contains("me"));

            var rewards = (SeasonRewardsWarehouse)c.Resolve<IWarehouse<ISeasonReward>>();
            rewards.Load(new Dictionary<string, ISeasonReward> { ["a"] = new Reward { Id = "S1_GOLD" }, ["b"] = new Reward { Id = "S2_GOLD" } });
            var seasons = new SeasonsWarehouse();
            c.Inject(seasons);
            var season = new Season { PrizesPrefix = "S1_" };
            seasons.Load(new Dictionary<string, ISeason> { ["s1"] = season });
            seasons.Load(new Dictionary<string, ISeason>());
            Assert.Equal(new[] { "S1_GOLD" }, season.Rewards.Select(r => r.Id));
        }

        [Fact]
        public void BootTasksRunInOrder()
        {
            bool finished = false;
            var first = new TaskTestIronsourceIntegration();
            var second = new TaskTestIronsourceIntegration();
            new TaskManager().Run(new Task[] { first, second }, () => finished = true);
            Assert.True(first.IsCompleted && second.IsCompleted && finished);
        }
    
        [Fact]
        public void DebugEditorMenusWorkInTheRunningGame()
        {
            Scenes.Register();
            SceneManager.LoadScene(0);
            Engine.RunFrame(0.1f);
            var model = ProjectContext.Instance.Container.Resolve<GameStaticModel>();

            Assert.True(Engine.Tap("Player"));
            Engine.Tap("Register");
            Assert.Equal("", GameServer.Received.Last().Parameters["userId"]);
            Assert.NotEqual("", model.LocalUserId);

            Assert.True(Engine.TypeText("LocalUserId", "player-7"));
            Engine.Tap("Relogin");
            Assert.Equal("player-7", GameServer.Received.Last().Parameters["userId"]);
            Assert.Equal("player-7", model.LocalUserId);

            Engine.Tap("Resources");
            Assert.Contains("gems 0", Engine.Look());

            Engine.Tap("TestUI");
            Assert.Contains("|Current SceneController|\n  SplashScreen", Engine.Look());
            Engine.Tap("TestUI2");
            Engine.RunFrame(0);
            Assert.Contains("|Test Settings 2|", Engine.Look());
            Engine.Tap("Back");
            Engine.RunFrame(0);
            Assert.Contains("|Test Settings|", Engine.Look());
        }

        [Fact]
        public void VipCallsCarryTheSessionAndTheirCommandAndReadTheReply()
        {
            Scenes.Register();
            SceneManager.LoadScene(0);
            var calls = ProjectContext.Instance.Container.Resolve<CallFactory>();
            GameServer.Replies["/User/DroneKill"] = new Dictionary<string, object> { ["prizeGems"] = 7 };
            GameServer.Failures["/User/DroneClaim"] = 3;

            var calculate = calls.Create<CallCalculateVIPGems>();
            CallBase succeeded = null;
            calculate.Call(onSuccess: a => succeeded = a, onFailure: null);
            Assert.Same(calculate, succeeded);
            Assert.Equal(7, calculate.prizeGems);
            Assert.Equal("local", GameServer.Received.Last().Parameters["session"]);

            int error = 0;
            calls.Create<CallVIPGemsClaim>().Call(onSuccess: null, onFailure: a => error = a.errorCode);
            Assert.Equal(3, error);
            Assert.Equal(new[] { "/User/DroneKill", "/User/DroneClaim" }, GameServer.Received.Select(r => r.Command));
            Assert.NotSame(calls.Create<CallVIPGemsClaim>(), calls.Create<CallVIPGemsClaim>());
        }
    }
}
