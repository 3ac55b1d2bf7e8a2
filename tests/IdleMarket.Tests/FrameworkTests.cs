using System;
using System.Collections.Generic;
using System.Linq;
using IdleMarket.Example;
using Services;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Frameworks.Achievements.Model;
using Zaltanix.Frameworks.Achievements.Systems;
using Zaltanix.Game;
using Zaltanix.Game.Scripts.Warehouses;
using zaltanix.core.model.character;
using zaltanix.corebase;
using zaltanix.game.Achievements;
using Zenject;

namespace IdleMarket.Tests
{
    public class FrameworkTests : GameTest
    {
        /// <summary>A scene holding a context with this installer, loaded and run for a frame.</summary>
        private static DiContainer LoadScene(Type installer)
        {
            SceneManager.Register("Test", () =>
            {
                var context = new GameObject("SceneContext").AddComponent<SceneContext>();
                context.Installers.Add((MonoInstaller)new GameObject(installer.Name).AddComponent(installer));
            });
            SceneManager.LoadScene(0);
            Engine.RunFrame(0.1f);
            return UnityEngine.Object.FindObjectOfType<SceneContext>().Container;
        }

        [Fact]
        public void AchievementsReportARepeatedUnlockOnceAndNoneWithoutAPlatformId()
        {
            DiContainer c = LoadScene(typeof(DiAchievementSystemInstallerExampe));
            Assert.Equal("", c.Resolve<IAchievementsContainer>().GetAchievementNativeId("PARKING"));

            var achievements = c.Resolve<IAchievementSystem>();
            achievements.Unlock("BAKERY");
            achievements.Unlock("PARKING");
            achievements.Unlock("BAKERY");

            Assert.True(achievements.IsUnlocked("PARKING"));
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
    }
}
