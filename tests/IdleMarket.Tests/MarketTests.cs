using System.Collections.Generic;
using System.IO;
using System.Linq;
using IdleMarket.Example;
using Services;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.Messaging;
using Zenject;

namespace IdleMarket.Tests
{
    public class MarketTests : GameTest
    {
        /// <summary>The game as the example starts it: the first scene, then the market beside it.</summary>
        internal static DiContainer StartMarket()
        {
            Scenes.Register();
            SceneManager.LoadScene(0);
            SceneManager.LoadScene(1, LoadSceneMode.Additive);
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(Scenes.MARKET));
            Engine.RunFrame(0);
            return Object.FindObjectsOfType<SceneContext>().Last().Container;
        }

        private readonly DiContainer _c;
        private readonly MarketSystem _market;
        private readonly MarketModel _model;

        public MarketTests()
        {
            _c = StartMarket();
            _market = _c.Resolve<MarketSystem>();
            _model = _market.GetModel();
        }

        private readonly List<IMessageBusEvent> _events = new List<IMessageBusEvent>();

        private void Listen<T>() where T : IMessageBusEvent => _c.Resolve<IMessageBus>().Subscribe<T>(_events.Add);

        [Fact]
        public void NewMarketStartsWithItsBakeryAndEarnsFromCustomers()
        {
            Assert.True(_model.zones["BAKERY"].IsBuilt && !_model.zones["MEAT"].IsBuilt);
            Assert.Equal(100, _model.money);

            Engine.Wait(60);

            Assert.True(_model.customersServed >= 3);
            Assert.Equal(100 + 5 * _model.customersServed, _model.money);
            Assert.Equal(_model.money - 100, _market.GetStatistic("REACH_MONEY"));
            Assert.Contains(Object.FindObjectsOfType<Zaltanix.IdleMarket.Cars.CarController>(), car => car.Model != null);
        }

        [Fact]
        public void LevelUpGeneratorBuildsAShopThenLevelsItAtThePriceOfTheLevelBefore()
        {
            Listen<ShopBuildEvent>();
            Listen<ProductUpgradedEvent>();
            GeneratorModel meat = _model.zones["MEAT"];

            Assert.False(_market.LevelUpGenerator("MEAT"));
            _model.money = 1000;
            Assert.True(_market.LevelUpGenerator("MEAT"));

            Assert.Equal(850, _model.money);
            Assert.Equal(1, meat.level);
            Assert.Equal(2, _model.shopsBuilded);
            Assert.Equal(1, _market.GetStatistic("BUILD_MEAT"));
            Assert.Equal("MEAT", _events.OfType<ShopBuildEvent>().Single().Generator.GetId());
            Assert.Equal(new[] { "<GooglePlay Achievement Id MEAT>" }, Social.Completed);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "market.json")));
            Assert.True(_market.FindController("MEAT").View.gameObject.activeSelf);

            Assert.True(_market.LevelUpGenerator("MEAT"));
            Assert.Equal(850 - 150 * 1.15, _model.money, 6);
            Assert.Equal(2, _market.GetStatistic("REACHLEVEL_MEAT"));
            Assert.IsType<ProductUpgradedEvent>(_events.Last());
        }

        [Fact]
        public void BuyingEmployeesAndSalaryResearchSpendTheirPrices()
        {
            GeneratorModel bakery = _model.zones["BAKERY"];
            Assert.Equal(1, _market.GetStatistic("HIRE_EMPLOYEES_BAKERY"));

            _market.BuyEmployeeToGenerator("BAKERY");
            Assert.Equal(60, _model.money);
            Assert.Equal(2, bakery.TotalEmployees);
            Assert.Equal(2, bakery.shopEmployees.Count);
            Assert.Equal(2, _market.GetStatistic("HIRE_EMPLOYEES_BAKERY"));

            _market.BuyEmployeeToGenerator("BAKERY");
            Assert.Equal(60, _model.money);
            Assert.Equal(2, bakery.TotalEmployees);

            _model.money = 1e6;
            for (int i = 0; i < bakery.MaxResearchLevel; i++)
            {
                Assert.True(_market.LevelUpResearch("BAKERY"));
            }
            Assert.Equal(1e6 - 100 * (1 + 2 + 4 + 8 + 16), _model.money);
            Assert.False(_market.LevelUpResearch("BAKERY"));
            Assert.Equal(5, _market.GetStatistic("SALARY_PROMOTION_BAKERY"));
            Assert.Equal(3 / 2.0, bakery.TimeToProduce, 6);
        }

        [Fact]
        public void EvolvingRestartsTheMarketWithTheNewMultiplier()
        {
            Assert.False(_market.CanEvolveMarket);
            _model.money = 150000;
            _market.LevelUpGenerator("MEAT");
            Assert.True(_market.CanEvolveMarket);

            _market.BuyEvolution();
            Engine.RunFrame(0.1f);

            MarketModel evolved = _market.GetModel();
            Assert.NotSame(_model, evolved);
            Assert.Equal(1, evolved.evolution);
            Assert.Equal(2, evolved.evolutionMultiplier);
            Assert.False(evolved.readyToEvolve);
            Assert.Equal(100, evolved.money);
            Assert.False(evolved.zones["MEAT"].IsBuilt);
            Assert.Equal(10, evolved.zones["BAKERY"].GetCurrentProduction());
            Assert.Equal(1, _market.GetStatistic("BUILD_MEAT"));
            Assert.Contains("<GooglePlay Achievement Id EVOLUTION_1>", Social.Completed);
        }

        [Fact]
        public void TickShowsTheManagerNotificationWhileANewShopIsAffordable()
        {
            var alert = (Animator)((Component)_market.View.Get("_managerNotification")).Get("_animator");
            Engine.RunFrame(0.1f);
            Assert.False(alert.GetBool("IsVisible"));

            _model.money = 200;
            Engine.RunFrame(0.1f);
            Assert.True(alert.GetBool("IsVisible"));
        }

        [Fact]
        public void OfflineEarningsFollowTheManagerSpanTheVideoBoostAndThePostManagerSpan()
        {
            int now = GameServer.Now;
            Assert.Equal(0, _market.SimulateMarketProduction(now, now));

            // Two hours: one with the manager (600 customers of 5), then one unit per zone.
            Assert.Equal(3005, _market.SimulateMarketProduction(now - 7200, now));

            _model.finishVideoPowerUpTimestamp = now;
            Assert.Equal(6010, _market.SimulateMarketProduction(now - 7200, now));

            _model.finishVideoPowerUpTimestamp = now - 5400;
            Assert.Equal(6005, _market.SimulateMarketProduction(now - 7200, now));
        }

        [Fact]
        public void StatisticsAddAndSet()
        {
            _market.AddStatistic("CUSTOM_SPEED");
            _market.AddToStatistic("CUSTOM_SPEED", 2.5);
            _market.SetStatistic("REACH_EVOLUTION", 4);
            _market.SetStatistic("REACH_EVOLUTION", 2);

            Assert.Equal(3.5, _market.GetStatistic("CUSTOM_SPEED"));
            Assert.Equal(2, _market.GetStatistic("REACH_EVOLUTION"));
            Assert.Equal(0, _market.GetStatistic("NEVER_SET"));
            Assert.Equal(7, _market.GetStatistic("NEVER_SET", 7));
            Assert.Equal(1, _market.GetStatistic("HIRE_EMPLOYEES_FISH", 7));
        }

        [Fact]
        public void QuestsTrackTotalAndGainGoalsAndMoveOnWhenClaimed()
        {
            var quests = _c.Resolve<QuestController>();
            int completed = 0;
            quests.SetListener(() => completed++);
            Quest current = quests.GetCurrentQuestModel();
            Assert.Equal("QUEST_1", current.Id);
            Assert.Equal(0, current.GetProgress());

            _model.money = 1000;
            _market.LevelUpGenerator("MEAT");
            _market.SetStatistic("BUILD_MEAT", 1);
            Assert.Equal(1, quests.GetCurrentQuestModel().GetProgress());
            Assert.Equal("1 /1 ", current.GetVisualProgress());
            Assert.Equal(1, completed);

            quests.Claim(null, null);
            Assert.Equal("/Quests/Claim", GameServer.Received.Last().Command);
            Quest gain = quests.GetCurrentQuestModel();
            Assert.Equal("QUEST_2", gain.Id);
            Assert.Equal(_market.GetStatistic("REACH_MONEY"), _model.currentQuest.startCounter);
            _market.AddMoneyAmount(250);
            Assert.Equal(0.25f, quests.GetCurrentQuestModel().GetProgress());
            Assert.Equal("250 /1000 ", gain.GetVisualProgress());

            Quest find = quests.GetFindQuestModel("QUEST_4");
            Assert.Equal(0, _model.findQuest.progress);
            _market.SetStatistic("REACHLEVEL_BAKERY", 5);
            quests.UpdateFindQuestProgress();
            Assert.Equal(0.5, _model.findQuest.progress);
            Assert.Equal("REACHLEVEL_BAKERY", find.GetParameter());

            quests.FormatVisualProgress(12500, 2000000);
            Assert.Equal("12.5 K/2 M", _model.currentQuest.visualProgress);
        }

        [Fact]
        public void SaveAndReloadKeepTheMarket()
        {
            _model.money = 1000;
            _market.LevelUpGenerator("MEAT");
            _market.AddGems(7);
            _c.Resolve<SaveSystem>().Save(false);
            GameServer.ClockOffset = 7200;

            Engine.Reset();
            GameServer.ClockOffset = 7200;
            DiContainer c = StartMarket();
            MarketModel loaded = c.Resolve<MarketSystem>().GetModel();

            Assert.Equal(1, loaded.zones["MEAT"].level);
            Assert.Equal(2, loaded.shopsBuilded);
            Assert.Equal(7, c.Resolve<MarketSystem>().GetGems());
            Assert.True(loaded.money > 850 + 3000);
            Assert.Contains(Engine.Logs, l => l.StartsWith("#Gameplay# Earned"));
        }
    }
}
