/*
 * Plays the market end to end through its real scene and dependency container and checks its rules
 * by their numbers: building and levelling shops, hiring, salary research, evolution, offline
 * earnings, quests, saving, premium researches, the general manager, VIP cars, store prompts,
 * tutorials, sounds and boosters. Every test starts with StartMarket, which loads the first scene,
 * agrees to the policy and steps frames until the splash is gone. It then resolves the game's
 * systems from the container that scene builds. Each test drives time only through Engine frames
 * and waits, and it scripts the server's replies and failures through GameServer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IdleMarket.Example;
using Services;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zaltanix.Core.Game.Base.Model.Quests;
using HutongGames.PlayMaker;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.GeneralManager;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.IdleMarket.VIP;
using Zaltanix.Messaging;
using Zenject;

namespace IdleMarket.Tests
{
    /// <summary>
    /// Each test gets the reset engine and its own save folder from GameTest before StartMarket
    /// runs, so no market state carries over between tests.
    /// </summary>
    public class MarketTests : GameTest
    {
        /// <summary>The game as the player starts it: the first scene, the policy agreed, until the splash has entered the market.</summary>
        internal static DiContainer StartMarket()
        {
            // Scene zero must be registered before LoadScene(0) can find it. The first zero-length
            // frame starts the scene, so the agree button exists by the time it is tapped.
            Scenes.Register();
            SceneManager.LoadScene(0);
            Engine.RunFrame(0);
            Engine.Tap("agreeButton");
            // Time moves in 0.1 s steps until the splash screen object is destroyed, which is the
            // point where the market scene and its SceneContext exist.
            do
            {
                Engine.RunFrame(0.1f);
            }
            while (Object.FindObjectOfType<zaltanix.game.ui.SplashScreen>() != null);
            // The container comes from the market scene's SceneContext, so everything resolved
            // from it is the live instance that the running game uses.
            return Object.FindObjectOfType<SceneContext>().Container;
        }

        /// <summary>
        /// The same market model instance is kept for the whole test, except where evolution
        /// replaces it and the test fetches the new one.
        /// </summary>
        private readonly DiContainer _c;
        private readonly MarketSystem _market;
        private readonly MarketModel _model;

        public MarketTests()
        {
            _c = StartMarket();
            _market = _c.Resolve<MarketSystem>();
            _model = _market.GetModel();
        }

        /// <summary>
        /// Every event of each type passed to Listen lands in this single list in arrival order, so
        /// assertions can filter it by type or read its last entry.
        /// </summary>
        private readonly List<IMessageBusEvent> _events = new List<IMessageBusEvent>();

        /// <summary>
        /// Subscribes the shared list's Add method for T on the container's message bus.
        /// </summary>
        private void Listen<T>() where T : IMessageBusEvent => _c.Resolve<IMessageBus>().Subscribe<T>(_events.Add);

        [Fact]
        public void NewMarketStartsWithItsBakeryAndEarnsFromCustomers()
        {
            // Get fetches the gameplay system's _bootTasks by name. The next line pins exactly two
            // tasks in this order, the save load first, and all of them must have finished by the
            // time the market is running.
            var boot = (zaltanix.taskmanager.Task[])Object.FindObjectOfType<GameplaySystem>().Get("_bootTasks");
            Assert.Equal(new[] { typeof(TaskLoadSave), typeof(Zaltanix.Game.Scripts.Task.TaskTestIronsourceIntegration) }, boot.Select(t => t.GetType()));
            Assert.All(boot, t => Assert.True(t.IsCompleted));
            // Both model interfaces registered under "localplayer" must resolve to one object, so
            // changes made through either are seen by the other.
            Assert.Same(_c.Resolve<Zaltanix.Game.GameDynamicModel>("localplayer"), _c.Resolve<zaltanix.corebase.IGameDynamicModel>("localplayer"));
            Assert.True(_model.zones["BAKERY"].IsBuilt && !_model.zones["MEAT"].IsBuilt);
            Assert.Equal(100, _model.money);

            // Sixty seconds of simulated play is enough for at least three customers to be served.
            Engine.Wait(60);

            Assert.True(_model.customersServed >= 3);
            // Each served customer pays 5, so money grows from 100 by 5 per customer. For example,
            // 4 customers give 120.
            Assert.Equal(100 + 5 * _model.customersServed, _model.money);
            // REACH_MONEY counts only money earned, not the starting 100.
            Assert.Equal(_model.money - 100, _market.GetStatistic("REACH_MONEY"));
            Assert.Contains(Object.FindObjectsOfType<Zaltanix.IdleMarket.Cars.CarController>(), car => car.Model != null);
        }

        [Fact]
        public void LevelUpGeneratorBuildsAShopThenLevelsItAtThePriceOfTheLevelBefore()
        {
            Listen<ShopBuildEvent>();
            Listen<ProductUpgradedEvent>();
            GeneratorModel meat = _model.zones["MEAT"];

            // The first attempt fails because the 100 starting money does not cover the MEAT shop.
            Assert.False(_market.LevelUpGenerator("MEAT"));
            _model.money = 1000;
            Assert.True(_market.LevelUpGenerator("MEAT"));

            // Building MEAT costs 150 (1000 → 850), and it counts as the second shop after the
            // bakery. It also raises BUILD_MEAT, publishes one ShopBuildEvent, completes the
            // matching achievement, writes market.json and shows the shop's view.
            Assert.Equal(850, _model.money);
            Assert.Equal(1, meat.level);
            Assert.Equal(2, _model.shopsBuilded);
            Assert.Equal(1, _market.GetStatistic("BUILD_MEAT"));
            Assert.Equal("MEAT", _events.OfType<ShopBuildEvent>().Single().Generator.GetId());
            Assert.Equal(new[] { "<GooglePlay Achievement Id MEAT>" }, Social.Completed);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "market.json")));
            Assert.True(_market.FindController("MEAT").View.gameObject.activeSelf);

            Assert.True(_market.LevelUpGenerator("MEAT"));
            // The next level costs 150 × 1.15 = 172.5, leaving 677.5, and REACHLEVEL_MEAT reaches
            // 2. The last event on the bus is then a ProductUpgradedEvent and not a build event.
            Assert.Equal(850 - 150 * 1.15, _model.money, 6);
            Assert.Equal(2, _market.GetStatistic("REACHLEVEL_MEAT"));
            Assert.IsType<ProductUpgradedEvent>(_events.Last());
        }

        [Fact]
        public void BuyingEmployeesAndSalaryResearchSpendTheirPrices()
        {
            GeneratorModel bakery = _model.zones["BAKERY"];
            // The bakery starts with one hire already counted.
            Assert.Equal(1, _market.GetStatistic("HIRE_EMPLOYEES_BAKERY"));

            _market.BuyEmployeeToGenerator("BAKERY");
            // One employee costs 40 (100 → 60).
            Assert.Equal(60, _model.money);
            Assert.Equal(2, bakery.TotalEmployees);
            Assert.Equal(2, bakery.shopEmployees.Count);
            Assert.Equal(2, _market.GetStatistic("HIRE_EMPLOYEES_BAKERY"));

            // The second hire must change nothing: money stays at 60 and the count stays at 2.
            _market.BuyEmployeeToGenerator("BAKERY");
            Assert.Equal(60, _model.money);
            Assert.Equal(2, bakery.TotalEmployees);

            _model.money = 1e6;
            // The loop levels research up to MaxResearchLevel, which is five here. The prices
            // double each time from 100, so 100 + 200 + 400 + 800 + 1600 = 3100 is spent, and one
            // more level is refused.
            for (int i = 0; i < bakery.MaxResearchLevel; i++)
            {
                Assert.True(_market.LevelUpResearch("BAKERY"));
            }
            Assert.Equal(1e6 - 100 * (1 + 2 + 4 + 8 + 16), _model.money);
            Assert.False(_market.LevelUpResearch("BAKERY"));
            Assert.Equal(5, _market.GetStatistic("SALARY_PROMOTION_BAKERY"));
            // After the full salary research the bakery's time to produce is 3 / 2 = 1.5.
            Assert.Equal(3 / 2.0, bakery.TimeToProduce, 6);
        }

        [Fact]
        public void EvolvingRestartsTheMarketWithTheNewMultiplier()
        {
            Assert.False(_market.CanEvolveMarket);
            _model.money = 150000;
            // With 150000 money, building MEAT is what makes the market ready to evolve.
            _market.LevelUpGenerator("MEAT");
            Assert.True(_market.CanEvolveMarket);

            _market.BuyEvolution();
            // The evolution takes effect only after a frame, which is why GetModel is read again
            // afterwards.
            Engine.RunFrame(0.1f);

            MarketModel evolved = _market.GetModel();
            // Evolving replaces the model with a fresh one: evolution 1, multiplier 2, 100 money,
            // MEAT not built again. The bakery's production doubles to 10, while statistics such
            // as BUILD_MEAT survive the restart.
            Assert.NotSame(_model, evolved);
            Assert.Equal(1, evolved.evolution);
            Assert.Equal(2, evolved.evolutionMultiplier);
            Assert.False(evolved.readyToEvolve);
            Assert.Equal(100, evolved.money);
            Assert.False(evolved.zones["MEAT"].IsBuilt);
            Assert.Equal(10, evolved.zones["BAKERY"].GetCurrentProduction());
            Assert.Equal(1, _market.GetStatistic("BUILD_MEAT"));
            Assert.Equal(1, _market.GetStatistic("REACH_EVOLUTION"));
            Assert.Contains("<GooglePlay Achievement Id EVOLUTION_1>", Social.Completed);

            evolved.money = 1e8;
            _market.BuyEvolution();
            Engine.RunFrame(0.1f);
            Assert.Equal(2, _market.GetModel().evolution);
            // The second evolution multiplies by 3 over the previous 2, giving 6.
            Assert.Equal(2 * 3, _market.GetModel().evolutionMultiplier);
            Assert.Equal(2, _market.GetStatistic("REACH_EVOLUTION"));
        }

        [Fact]
        public void TickShowsTheManagerNotificationWhileANewShopIsAffordable()
        {
            // The animator is reached through two by-name lookups: the view's
            // _managerNotification, then its _animator.
            var alert = (Animator)((Component)_market.View.Get("_managerNotification")).Get("_animator");
            Engine.RunFrame(0.1f);
            Assert.False(alert.GetBool("IsVisible"));

            // 200 covers the 150 MEAT shop, so the next tick raises IsVisible.
            _model.money = 200;
            Engine.RunFrame(0.1f);
            Assert.True(alert.GetBool("IsVisible"));
        }

        [Fact]
        public void OfflineEarningsFollowTheManagerSpanTheVideoBoostAndThePostManagerSpan()
        {
            // An empty span earns nothing.
            int now = GameServer.Now;
            Assert.Equal(0, _market.SimulateMarketProduction(now, now));

            // Two hours: one with the manager (600 customers of 5), then one unit per zone.
            Assert.Equal(3005, _market.SimulateMarketProduction(now - 7200, now));

            _model.finishVideoPowerUpTimestamp = now;
            // A video boost that lasts to the end of the span doubles the whole result: 2 × 3005 =
            // 6010.
            Assert.Equal(6010, _market.SimulateMarketProduction(now - 7200, now));

            _model.finishVideoPowerUpTimestamp = now - 5400;
            // With the boost ending 30 minutes into the span, the expected 6005 is the manager
            // hour doubled (6000) plus the post-manager 5 undoubled.
            Assert.Equal(6005, _market.SimulateMarketProduction(now - 7200, now));
        }

        [Fact]
        public void QuestsTrackTotalAndGainGoalsAndMoveOnWhenClaimed()
        {
            var quests = _c.Resolve<QuestController>();
            var mark = (GameObject)_c.Resolve<UISystem>().mainMenu.Get("_newQuestMark");
            var banner = (Zaltanix.IdleMarket.UI.Widgets.QuestInfoWidget)_c.Resolve<UISystem>().mainMenu.Get("_questInfo");
            int completed = 0;
            // The listener is counted once per quest completion.
            quests.SetListener(() => completed++);
            Quest current = quests.GetCurrentQuestModel();
            Assert.Equal("QUEST_1", current.Id);
            Assert.Equal(0, current.GetProgress());

            _model.money = 1000;
            _market.LevelUpGenerator("MEAT");
            // BUILD_MEAT is set explicitly so the quest sees its goal reached. The visual progress
            // text keeps its trailing spaces.
            _market.SetStatistic("BUILD_MEAT", 1);
            Assert.Equal(1, quests.GetCurrentQuestModel().GetProgress());
            Assert.Equal("1 /1 ", current.GetVisualProgress());
            Assert.Equal(1, completed);
            Engine.RunFrame(0.1f);
            // The banner and the new-quest mark show only after a frame.
            Assert.True(banner.gameObject.activeSelf && mark.activeSelf);
            Assert.Equal("Build the butcher's", banner.label.text);

            // A group quest whose template is unknown is skipped.
            var player = _c.Resolve<MarketGameDynamicModel>("localplayer");
            // The unknown quest is inserted right after the first quest of the group, so claiming
            // has to step over it to reach QUEST_2.
            player.quests["QUEST_X"] = new QuestDynamicModel { template_id = "UNKNOWN" };
            player.questGroups["MARKET_QUESTS"].quests.Insert(1, "QUEST_X");
            // Money added before the claim does not count toward QUEST_2, because startCounter
            // takes the REACH_MONEY value at the moment the quest starts.
            _market.AddMoneyAmount(500);
            quests.Claim(null, null);
            Quest gain = quests.GetCurrentQuestModel();
            Assert.Equal("QUEST_2", gain.Id);
            Assert.Equal(_market.GetStatistic("REACH_MONEY"), _model.currentQuest.startCounter);
            _market.AddMoneyAmount(250);
            // Progress of a gain quest counts from startCounter: 250 of 1000 gives 0.25.
            Assert.Equal(0.25f, quests.GetCurrentQuestModel().GetProgress());
            Assert.Equal("250 /1000 ", gain.GetVisualProgress());
            // The total reaches 550 of 1000, so the quest is not complete and the mark stays
            // hidden.
            _market.AddMoneyAmount(300);
            Engine.RunFrame(0.1f);
            Assert.False(mark.activeSelf);

            // A drop the server refuses keeps the quest and reports the failure.
            GameServer.Failures["/Quests/Delete"] = 1;
            // One failure is queued for the delete call, so only the cancel callback runs and
            // progress stays at 0.55.
            int ok = 0, cancelled = 0;
            quests.DeleteCurQuest(call => ok++, call => cancelled++);
            Assert.Equal((0, 1), (ok, cancelled));
            Assert.Equal(0.55f, quests.GetCurrentQuestModel().GetProgress(), 4);

            Quest find = quests.GetFindQuestModel("QUEST_4");
            Assert.Equal(0, _model.findQuest.progress);
            _market.SetStatistic("REACHLEVEL_BAKERY", 5);
            quests.UpdateFindQuestProgress();
            // Setting REACHLEVEL_BAKERY to 5 gives the find quest half its goal once
            // UpdateFindQuestProgress reads it.
            Assert.Equal(0.5, _model.findQuest.progress);
            Assert.Equal("REACHLEVEL_BAKERY", find.GetParameter());

            // 12500 is shown as "12.5 K" and 2000000 as "2 M", with the result stored on the
            // current quest.
            quests.FormatVisualProgress(12500, 2000000);
            Assert.Equal("12.5 K/2 M", _model.currentQuest.visualProgress);
        }

        [Fact]
        public void SaveAndReloadKeepTheMarket()
        {
            _model.money = 1000;
            _market.LevelUpGenerator("MEAT");
            _market.AddGems(7);
            _c.Resolve<MarketGameDynamicModel>("localplayer").premiumResearches["FAST_BAKERS"] = new PremiumResearchDynamicModel { templateId = "FAST_BAKERS", level = 1 };
            // The save is written with false and then reloaded from the test's save folder.
            _c.Resolve<SaveSystem>().Save(false);
            GameServer.ClockOffset = 7200;

            Engine.Reset();
            // ClockOffset is set on both sides of Reset, so the restarted market sees two hours
            // pass since the save. That offline time is what lifts money above 850 + 3000 and
            // writes the "Earned" log.
            GameServer.ClockOffset = 7200;
            DiContainer c = StartMarket();
            MarketModel loaded = c.Resolve<MarketSystem>().GetModel();

            Assert.Equal(1, loaded.zones["MEAT"].level);
            Assert.Equal(2, loaded.shopsBuilded);
            Assert.Equal(7, c.Resolve<MarketSystem>().GetGems());
            Assert.True(loaded.money > 850 + 3000);
            Assert.Contains(Engine.Logs, l => l.StartsWith("#Gameplay# Earned"));
            Engine.Wait(1);
            // FAST_BAKERS at level 1 makes the bakery 10% faster: 3 × 0.9 = 2.7. The value is read
            // after one second of play, and no exception may be logged.
            Assert.Equal(3 * 0.9, loaded.zones["BAKERY"].TimeToProduce, 4);
            Assert.DoesNotContain(Engine.Logs, l => l.StartsWith("[Exception]"));
        }
    
        [Fact]
        public void PremiumResearchesScaleWhatTheirNamesSay()
        {
            var player = _c.Resolve<MarketGameDynamicModel>("localplayer");
            var runtime = _c.Resolve<PremiumResearchRuntimeModel>();
            var people = _c.Resolve<PeopleSystem>();
            GeneratorModel bakery = _model.zones["BAKERY"];
            GeneratorModel checkout = _model.zones["CHECKOUT_1"];
            // The baseline values are captured before any research is applied, so each assertion
            // compares a before and after ratio.
            double price = bakery.GetLevelUpPriceForLevel(1), time = bakery.TimeToProduce, salary = bakery.NextLevelResearchCost;
            double cashierTime = checkout.TimeToProduce, cashierPrice = checkout.GetLevelUpPriceForLevel(1), value = bakery.GetCurrentProduction();
            float walk = people.GetWalkTime(Vector3.zero, Vector3.forward * 10);
            foreach (string research in _c.Resolve<MarketGameStaticModel>().researches.Keys)
            {
                // Every research in the static model is set to level 2, and FAMILY_CARS to 10.
                // RefreshAll then applies them all at once.
                player.premiumResearches[research] = new PremiumResearchDynamicModel { templateId = research, level = 2 };
            }
            player.premiumResearches["FAMILY_CARS"].level = 10;

            var controller = _c.Resolve<PremiumResearchController>();
            controller.RefreshAll();

            Assert.Equal(price * 0.9, bakery.GetLevelUpPriceForLevel(1), 4);
            Assert.Equal(time * 0.8, bakery.TimeToProduce, 4);
            Assert.Equal(salary * 0.8, bakery.NextLevelResearchCost, 4);
            Assert.Equal(cashierPrice * 0.9, checkout.GetLevelUpPriceForLevel(1), 4);
            Assert.Equal(cashierTime / 1.2, checkout.TimeToProduce, 4);
            // Two researches act on the bakery's output together: 1.4 × 1.25 = 1.75 times the
            // baseline.
            Assert.Equal(value * 1.4 * 1.25, bakery.GetCurrentProduction(), 4);
            Assert.Equal(walk / 1.5, people.GetWalkTime(Vector3.zero, Vector3.forward * 10), 4);
            Assert.Equal(600, runtime.maxVideoPowerUp);
            Assert.Equal(1.2f, runtime.rewardVipMultiplier, 4);
            Assert.Equal(2f, runtime.moneyVanMultiplier, 4);
            Assert.True(runtime.generalManagerAvailable);
            // The general manager becomes available and runs for three hours.
            Assert.Equal(3 * 3600, _market.GeneralManagerTime);

            Engine.Wait(7);
            // After seven seconds, at least one car must arrive carrying two people, because of
            // FAMILY_CARS.
            Assert.Contains(Object.FindObjectsOfType<CarController>(), car => car.Model?.peopleInside.Count == 2);

            // An id missing from the player's researches only logs an error.
            controller.RefreshResearch("NOPE");
            Assert.Contains("[Error] Research with id NOPE not found in dynamic data", Engine.Logs);
        }

        [Fact]
        public void GeneralManagerMenuBuysTheManagerWithGemsAndTellsWhenShort()
        {
            var ui = _c.Resolve<UISystem>();
            GeneralManagerMenu menu = ui.generalManagerMenu;
            ui.ShowGeneralManagerMenu();

            // Without gems the buy fails with a notice, the waiting popup is closed again and the
            // level stays at 0.
            Assert.True(Engine.Tap("buyButton"));
            Engine.Wait(0.5f);
            Assert.Equal("Not enough gems", ui.noticePopup.mNoticeLabel.text);
            Assert.False(ui.waitingServerResponsePopup.gameObject.activeSelf);
            Assert.Equal(0, _market.GetGeneralManagerLevel());

            _market.AddGems(150);
            Engine.Tap("buyButton");
            Engine.Wait(0.5f);
            // The manager costs 100 gems (150 → 50). The slider reads 0.4 at level 1, and the last
            // server request names GENERAL_MANAGER.
            Assert.Equal(50, _market.GetGems());
            Assert.Equal(1, _market.GetGeneralManagerLevel());
            Assert.Equal(0.4f, ((UnityEngine.UI.Slider)menu.Get("_slider")).value, 4);
            Assert.Equal("GENERAL_MANAGER", GameServer.Received.Last().Parameters["templateId"]);
            Assert.False(ui.waitingServerResponsePopup.gameObject.activeSelf);
        }

        [Fact]
        public void VipCarsComeOnTheirTimerAndPayTheirRewards()
        {
            // Regular car spawning is turned off so only VIP cars arrive.
            _market.DisableCarSpawn();
            var vip = _c.Resolve<VIPSystem>();
            var van = _c.Resolve<MarketGameStaticModel>().money_vans["VIP_0"];
            // The VIP zone opens after 27 seconds and is taken by a VIP car within the next 4.
            Engine.Wait(27);
            Assert.True(vip.IsVIPZoneAvailable);
            Engine.Wait(4);
            Assert.False(vip.IsVIPZoneAvailable);
            PeopleVIPController person = vip.FindPerson(vip.NewestVIPClientId);
            // The multiplier and the next delay must fall between the first minimum and the third
            // maximum of the van's tables.
            Assert.InRange(person.GetModel().rewardVIPMoneyMultiplier, van.minAmount[0], van.maxAmount[2]);
            Assert.InRange(vip.NextSpawnDelay, van.minSpawnDelay[0], van.maxSpawnDelay[2]);

            // With cashProbability below zero the reward is gems. The scripted DroneKill reply
            // grants 8 of them.
            van.cashProbability = -1;
            GameServer.Replies["/User/DroneKill"] = new Dictionary<string, object> { ["prizeGems"] = 8 };
            vip.ClaimClientReward(vip.CreatePerson(100));
            Assert.Equal(8, _market.GetGems());
            // Three queued failures of DroneClaim leave both gems and money unchanged.
            GameServer.Failures["/User/DroneClaim"] = 3;
            double money = _model.money;
            vip.ClaimClientReward(vip.CreatePerson(102));
            Engine.Wait(1);
            Assert.Equal(8, _market.GetGems());
            Assert.Equal(money, _model.money);

            GameServer.Replies.Clear();
            GameServer.Failures.Clear();
            PeopleVIPController unpaid = vip.CreatePerson(101);
            // With no scripted reply the person's reward is money in place of the missing gems, so
            // claiming raises money and leaves gems at 8.
            Assert.Equal(PeopleModel.RewardType.MoneyFromMissingGems, unpaid.GetModel().reward);
            vip.ClaimClientReward(unpaid);
            Engine.Wait(1);
            Assert.Equal(8, _market.GetGems());
            Assert.True(_model.money > money);
        }

        [Fact]
        public void ReviewIsAskedOnShopsBuiltAtMostThreeTimesAndNotDuringATutorial()
        {
            var tutorials = _c.Resolve<TutorialSystem>();
            // Money is large enough to build every shop below. Marking a Welcome step complete
            // puts a tutorial in progress, which blocks the store prompt for MEAT.
            _model.money = 1e12;
            tutorials.CompleteStep(ETutorial.Welcome, 1);
            _market.LevelUpGenerator("MEAT");
            Assert.Equal(0, StoreReview.Requests);

            tutorials.FinishTutorial(ETutorial.Welcome);
            foreach (string shop in new[] { "FISH", "CLOTHING", "FRAGANCE", "JEWEL" })
            {
                _market.LevelUpGenerator(shop);
            }
            // Four shops are built after the tutorial, but the store prompt count stops at 3.
            Assert.Equal(3, StoreReview.Requests);
        }

        [Fact]
        public void TutorialsFakeAMidGameMarketAndTheirActionsDriveTheTutorialSystem()
        {
            // TutorialStart swaps in a mid-game market (evolution 2, FISH built, BUILD_MEAT 1).
            // TutorialEnd restores the fresh one, statistics included.
            _market.TutorialStart();
            Assert.Equal(2, _model.evolution);
            Assert.True(_model.zones["FISH"].IsBuilt);
            Assert.Equal(1, _market.GetStatistic("BUILD_MEAT"));
            _market.TutorialEnd();
            Assert.Equal(0, _model.evolution);
            Assert.False(_model.zones["MEAT"].IsBuilt);
            Assert.Equal(0, _market.GetStatistic("BUILD_FISH"));

            var tutorials = _c.Resolve<TutorialSystem>();
            var step = new CompleteTutorialStep { Tutorial = ETutorial.Welcome, Step = new FsmInt { Value = 3 } };
            // Each action runs from a new FSM's start state on the next frame. Step 3 records
            // progress and locks input.
            new GameObject("WelcomeStep").AddComponent<PlayMakerFSM>().startStateActions.Add(step);
            Engine.RunFrame(0.1f);
            Assert.True(step.Finished && tutorials.IsAnyTutorialRunning && tutorials.IsInputLocked);
            Assert.Equal(3, tutorials.Progress["Welcome"]);

            var finish = new FinishTutorial { Tutorial = ETutorial.Welcome };
            new GameObject("WelcomeEnd").AddComponent<PlayMakerFSM>().startStateActions.Add(finish);
            Engine.RunFrame(0.1f);
            // Finishing Welcome also completes MoneyVans, and it releases the lock.
            Assert.True(finish.Finished && tutorials.IsCompleted(ETutorial.Welcome) && tutorials.IsCompleted(ETutorial.MoneyVans));
            Assert.False(tutorials.IsAnyTutorialRunning || tutorials.IsInputLocked);

            Object.FindObjectOfType<TutorialsController>().MoveCameraTo(new Vector3(5, 20, 5), 1);
            Engine.Wait(1);
            // The positions are compared as strings, which rounds away float noise after the
            // one-second move.
            Assert.Equal(new Vector3(5, 20, 5).ToString(), Camera.main.transform.position.ToString());
        }

        [Fact]
        public void SoundsPlayThroughTheAudioSystem()
        {
            var helper = new GameObject("Helper").AddComponent<AnimatorHelper>();
            // The helper must be injected before it can reach the audio system.
            _c.InjectGameObject(helper.gameObject);
            helper.PlaySound("cash_register_2");
            Assert.Equal(new[] { "cash_register_2" }, GameObject.Find("AudioSystem").GetComponent<AudioSource>().Played);
        }

        [Fact]
        public void ShopsBoosterSpeedsTheZonesUpForTheRolledTime()
        {
            var boosters = _c.Resolve<BoostersSystem>();
            double time = _model.zones["BAKERY"].TimeToProduce;

            // A 30-second Shops booster halves the bakery's time to produce and clears the offer.
            // After 31 seconds the time is back to normal.
            boosters.WatchVideoForBooster(BoosterType.Shops, 30);
            Assert.Equal(time / 2, _model.zones["BAKERY"].TimeToProduce, 4);
            Assert.False(boosters.IsOfferDue(BoosterType.Shops));

            Engine.Wait(31);
            Assert.Equal(time, _model.zones["BAKERY"].TimeToProduce, 4);
        }
    }
}
