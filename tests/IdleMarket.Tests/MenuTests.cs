/*
 * Drives the market's menus and popups by tapping named buttons, the way a player does, and checks
 * the model, server requests and labels after each tap. Each test starts a fresh market through
 * MarketTests.StartMarket and closes the popup shown at start. Tap fails the test when no button
 * with that name can be tapped, then runs one frame so the tap takes effect. Money, gems, server
 * replies and video outcomes are set directly to force each branch, and most checks read private
 * widget fields by name through Get.
 */
using System.Collections.Generic;
using System.Linq;
using Services;
using TMPro;
using UnityEngine;
using Xunit;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.OfficeManager;
using Zaltanix.IdleMarket.UI.Widgets;
using Zaltanix.IdleMarket.VIP;
using zaltanix.corebase;
using IdleMarket.Example;
using Zenject;

namespace IdleMarket.Tests
{
    /// <summary>The player's taps on the market's menus and popups.</summary>
    public class MenuTests : GameTest
    {
        private readonly DiContainer _c;
        private readonly MarketSystem _market;
        private readonly MarketModel _model;
        private readonly UISystem _ui;

        public MenuTests()
        {
            _c = MarketTests.StartMarket();
            _market = _c.Resolve<MarketSystem>();
            _model = _market.GetModel();
            _ui = _c.Resolve<UISystem>();
            // Closes the popup that the market shows when it starts, so the main menu can take
            // taps.
            Tap("closeButton");
        }

        private static void Tap(string name)
        {
            // A tap that finds nothing fails the test with the button's name. The frame after it
            // lets the tap's effects apply before any assertion.
            Assert.True(Engine.Tap(name), "nothing to tap named " + name);
            Engine.RunFrame(0.1f);
        }

        /// <summary>
        /// Reads the text of the TMP_Text on the component held in the owner's named field.
        /// </summary>
        private static string Text(Component owner, string field) => ((Component)owner.Get(field)).GetComponent<TMP_Text>().text;

        [Fact]
        public void StartShowsTheQuantitiesOnceAndANewVersionWithTheStore()
        {
            Assert.False(_ui.quantitiesPopup.gameObject.activeSelf || _ui.newVersionPopup.gameObject.activeSelf);

            // The second start returns a newer version from the server, so the new-version popup
            // opens with the version label. The quantities popup stays closed on this second
            // start.
            Engine.Reset();
            GameServer.Replies["/App/Version"] = new Dictionary<string, object> { ["version"] = "9.0.0" };
            UISystem ui = MarketTests.StartMarket().Resolve<UISystem>();
            Assert.False(ui.quantitiesPopup.gameObject.activeSelf);
            Assert.Equal("v9.0.0", Text(ui.newVersionPopup, "_versionLabel"));
            Tap("downloadButton");
            // The download button opens the store address from GameSettings.
            Assert.Equal(new GameSettings().URL_GOOGLE_PLAY, Application.OpenedUrls.Last());
        }

        [Fact]
        public void EachMenuOpensFromTheMainMenuOrAZoneAndDoesItsJob()
        {
            _model.money = 1e6;
            _market.AddGems(1000);

            // Tapping a zone by name opens its menu. Hiring there gives MEAT its second employee.
            Tap("MEAT");
            Tap("levelUpButton");
            Tap("hireButton");
            Assert.Equal(2, _model.zones["MEAT"].TotalEmployees);
            Tap("closeButton");
            Assert.False(_ui.sellingPointMenu.gameObject.activeSelf);

            Tap("cashiersButton");
            Tap("buy CHECKOUT_2");
            Assert.True(_model.zones["CHECKOUT_2"].IsBuilt);

            Tap("parkingButton");
            Tap("levelUpButton");
            // One level-up plus one slot raises parking to level 2 with four employees.
            Tap("slotButton");
            Assert.Equal(2, _model.parkingModel.level);
            Assert.Equal(4, _model.parkingModel.TotalEmployees);

            Tap("multiplierButton");
            // Watching the multiplier video starts the video power-up and counts REACH_AD.
            Tap("watchVideoButton");
            Assert.True(_model.IsVideoPowerUpActive);
            Assert.Equal(1, _market.GetStatistic("REACH_AD"));

            Tap("researchesButton");
            Tap("buy FAMILY_CARS");
            var card = ((Transform)_ui.premiumResearchesMenu.Get("_cards")).Find("FAMILY_CARS").GetComponent<EpicResearchWidget>();
            // FAMILY_CARS costs 10 gems (1000 → 990). At level 1 its card shows "+10%", a 0.2
            // slider and a gold title, and it sets the two-people chance to 0.1.
            Assert.Equal(990, _market.GetGems());
            Assert.Equal("1", Text(card, "_levelValueLabel"));
            Assert.Equal("+10%", Text(card, "_progressLabel"));
            Assert.Equal(0.2f, ((UnityEngine.UI.Slider)card.Get("_slider")).value, 4);
            Assert.Equal(new Color(1f, 0.84f, 0f).ToString(), ((TMP_Text)card.Get("_titleLabel")).color.ToString());
            Assert.Equal(0.1f, _c.Resolve<PremiumResearchRuntimeModel>().probabilityTwoPeopleInside, 4);

            Tap("evolutionButton");
            // The evolution menu opens on the first of three levels.
            Assert.Equal("1/3", Text((Component)_ui.evolutionMenu.Get("_levels"), "_scrollIndexLabel"));
            Tap("evolveButton");
            Assert.Equal(1, _market.GetModel().evolution);
        }

        [Fact]
        public void AMaxedResearchCardsTapChangesNothing()
        {
            _market.AddGems(100);
            // QUALITY_SEAL at level 1 is maxed, so its buy button cannot be tapped.
            _c.Resolve<MarketGameDynamicModel>("localplayer").premiumResearches["QUALITY_SEAL"] = new PremiumResearchDynamicModel { templateId = "QUALITY_SEAL", level = 1 };
            int sent = GameServer.Received.Count;
            Tap("researchesButton");
            Assert.False(Engine.Tap("buy QUALITY_SEAL"));

            ((Transform)_ui.premiumResearchesMenu.Get("_cards")).Find("QUALITY_SEAL").GetComponent<EpicResearchWidget>().OnUpgradeButtonClick();
            Engine.RunFrame(0.1f);
            Assert.Equal(100, _market.GetGems());
            Assert.Equal(sent, GameServer.Received.Count);
            Assert.False(_ui.waitingServerResponsePopup.gameObject.activeSelf);
        }

        [Fact]
        public void TheQuestItemJumpsReceivesAndDropsQuests()
        {
            // Car spawning is stopped so customers earn nothing and money changes only through the
            // quest flow.
            _market.DisableCarSpawn();
            _model.money = 1000;
            Tap("questsButton");
            var item = (QuestItemWidget)_ui.questsMenu.Get("_questItem");
            Assert.Equal("Build the butcher's", Text(item, "_questDesc"));
            Assert.Equal("0 /1 ", Text(item, "_questProgressLabel"));
            Assert.Equal("200", Text(item, "_questRewardLabel"));

            // Claiming an unfinished quest jumps to the office manager menu, where MEAT is built
            // for 150.
            Tap("claimButton");
            Assert.True(_ui.officeManagerMenu.gameObject.activeSelf && !_ui.questsMenu.gameObject.activeSelf);
            Tap("buy MEAT");
            Tap("questsButton");
            // CanReceive is forced off so the claim shows the label popup and not the receive
            // button.
            item.CanReceive = false;
            Tap("claimButton");
            Assert.Equal("Finish the quest to receive its reward", Text(_ui.labelPopup, "_descriptionLabel"));
            Tap("closeButton");

            // A claim the server refuses pays nothing and keeps the quest.
            GameServer.Failures["/Quests/Claim"] = 1;
            Tap("questsButton");
            Tap("claimButton");
            Tap("ReceiveButton");
            Engine.Wait(1);
            Assert.Equal(1000 - 150, _model.money);
            Assert.Equal("Build the butcher's", Text(item, "_questDesc"));
            GameServer.Failures.Clear();

            Tap("questsButton");
            Tap("claimButton");
            Tap("ReceiveButton");
            Engine.Wait(1);
            // The accepted claim pays the 200 reward, and the next quest asks for 1000 coins.
            Assert.Equal(1000 - 150 + 200, _model.money);
            Assert.Equal("Earn 1000 coins", Text(item, "_questDesc"));

            _market.AddMoneyAmount(1000);
            // A skipped video claims nothing.
            zaltanix.video.VideoAdSystem.Watched = false;
            Tap("questsButton");
            Tap("claimButton");
            Tap("WatchVideoButton");
            Assert.Equal(0, _market.GetGems());
            // No claim request for QUEST_2 may reach the server after a skipped video.
            Assert.DoesNotContain(GameServer.Received, r => r.Command == "/Quests/Claim" && (string)r.Parameters["quest"] == "QUEST_2");
            zaltanix.video.VideoAdSystem.Watched = true;

            Tap("questsButton");
            Tap("claimButton");
            Tap("WatchVideoButton");
            // The watched video claims with 10 gems, and its last request updates the gems.
            Assert.Equal(10, _market.GetGems());
            Assert.Equal("/User/UpdateGems", GameServer.Received.Last().Command);

            Tap("questsButton");
            Tap("deleteQuesButton");
            Tap("yesButton");
            // Dropping the quest after the video claim leaves QUEST_4 current.
            Assert.Equal("QUEST_4", _c.Resolve<QuestController>().GetCurrentQuestModel().Id);
        }

        [Fact]
        public void OfficeManagerShowsTheSummaryAndMarksTheBestAndWorstShops()
        {
            Tap("officeButton");
            var products = (OfficeManagerStatsProductsList)_ui.officeManagerMenu.Get("_products");
            var rows = ((Transform)products.Get("_productsContainer")).GetComponentsInChildren<OfficeManagerStatsProductOverview>();
            // With one shop there is one row, and neither best nor worst is marked.
            Assert.Equal(new[] { "BAKERY" }, rows.Select(r => r.model.id));
            Assert.False(((GameObject)rows[0].Get("_bestArea")).activeSelf || ((GameObject)rows[0].Get("_worstArea")).activeSelf);

            _model.money = 1000;
            _market.LevelUpGenerator("MEAT");
            Engine.RunFrame(0.1f);
            rows = ((Transform)products.Get("_productsContainer")).GetComponentsInChildren<OfficeManagerStatsProductOverview>();
            Assert.Equal(new[] { "BAKERY", "MEAT" }, rows.Select(r => r.model.id));
            // With two shops, MEAT is marked best at 200/min and BAKERY worst.
            Assert.True(((GameObject)rows[1].Get("_bestArea")).activeSelf && ((GameObject)rows[0].Get("_worstArea")).activeSelf);
            Assert.Equal("200/min", Text(rows[1], "_profitsOverTimeLabel"));

            var summary = (OfficeManagerStatsSummary)_ui.officeManagerMenu.Get("_summary");
            // The summary shows 25 per client and 20 clients a minute. The 4-second cashier wait
            // gets the warning background while parking usage stays normal.
            Assert.Equal("25", Text(summary, "_clientBenefitLabel"));
            Assert.Equal("20/min", Text(summary, "_clientAttendedLabel"));
            Assert.Equal("4 secs", Text(summary, "_cashierWaitTimeLabel"));
            Assert.Equal("bg_warning", ((UnityEngine.UI.Image)summary.Get("_cashierWaitTimeBackground")).sprite.name);
            Assert.Equal("bg_normal", ((UnityEngine.UI.Image)summary.Get("_parkingUsageBackground")).sprite.name);

            Tap("buildingsTab");
            Assert.True(((Transform)_ui.officeManagerMenu.Get("_buildings")).Find("FISH row").gameObject.activeSelf);

            // A market with no built shop has no row to mark.
            foreach (GeneratorModel zone in _model.zones.Values.Where(z => z.isShop)) zone.level = 0;
            Assert.Null(Record.Exception(() => products.Show(_model)));
        }

        [Fact]
        public void VipPopupPaysAfterAVideoAndSendsTheCarAwayWhenClosed()
        {
            _market.DisableCarSpawn();
            var vip = _c.Resolve<VIPSystem>();
            // cashProbability 100 makes the VIP reward money, and the 33-second wait lets the VIP
            // car arrive.
            _c.Resolve<MarketGameStaticModel>().money_vans["VIP_0"].cashProbability = 100;
            Engine.Wait(33);
            Tap("CarVIPView");
            Assert.True(_ui.vipPopup.gameObject.activeSelf);
            double money = _model.money;
            double reward = vip.CalculateMoneyReward(vip.FindPerson(vip.NewestVIPClientId).GetModel().rewardVIPMoneyMultiplier);
            // The popup shows the reward computed from the person's multiplier, in unit notation.
            Assert.Equal(reward.NumToUnitStr(), Text(_ui.vipPopup, "_moneyLabel"));
            Tap("watchVideoButton");
            Engine.Wait(2);
            // After the video the reward is paid and the VIP zone is free again.
            Assert.Equal(money + reward, _model.money, 3);
            Assert.True(vip.IsVIPZoneAvailable);

            _market.CreateVIPCarWithPeople(1);
            Engine.Wait(2);
            Tap("CarVIPView");
            // Closing the popup without the video sends the car away, so the zone is freed and
            // nothing more is paid.
            Tap("closeButton");
            Engine.Wait(2);
            Assert.True(vip.IsVIPZoneAvailable);
            Assert.Equal(money + reward, _model.money, 3);
        }

        [Fact]
        public void BoosterPopupIsOfferedInTimeAppliesAfterTheVideoAndDismissesWhenClosed()
        {
            // The first booster is offered after 121 seconds as "Bus". Watching its video brings a
            // car with at least three people.
            Engine.Wait(121);
            Assert.True(_ui.boosterPopup.gameObject.activeSelf);
            Assert.Equal("Bus", Text(_ui.boosterPopup, "TitleLabel"));
            Tap("WatchVideoButton");
            Assert.False(_ui.boosterPopup.gameObject.activeSelf);
            Assert.Contains(Object.FindObjectsOfType<Zaltanix.IdleMarket.Cars.CarController>(), car => car.Model?.peopleInside.Count >= 3);

            Engine.Wait(60);
            // Sixty seconds later another booster is offered for one minute. Closing it clears the
            // Shops offer and leaves the bakery's time at 3.
            Assert.True(_ui.boosterPopup.gameObject.activeSelf);
            Assert.Equal("for 1 minute", Text(_ui.boosterPopup, "BonusDescriptionLabel"));
            Tap("closeButton");
            Assert.False(_c.Resolve<BoostersSystem>().IsOfferDue(BoosterType.Shops));
            Assert.Equal(1, _model.zones["BAKERY"].TimeToProduce / 3, 4);
        }

        [Fact]
        public void TurntableSpinsPaysItsSectorAndStopsAfterSixSpinsADay()
        {
            _market.DisableCarSpawn();
            Tap("turntableButton");
            // A skipped video spins nothing.
            zaltanix.video.VideoAdSystem.Watched = false;
            // A skipped video leaves the remaining spin count at 6.
            Tap("WatchVideoButton");
            Engine.Wait(4);
            Assert.Equal("今日剩余领取次数：6", Text(_ui.turntablePopup, "_leftTimesLabel"));
            zaltanix.video.VideoAdSystem.Watched = true;

            for (int spin = 0; spin < 6; spin++)
            {
                double money = _model.money;
                int gems = _market.GetGems();
                Tap("WatchVideoButton");
                Engine.Wait(4);
                // _rewardIndex picks the sector that was paid. Its first value selects the kind, 1
                // for money and 2 for gems, and its second value is the amount.
                double[] reward = Zaltanix.IdleMarket.UI.Popups.TurntablePopup.TurnTableRewards[(int)_ui.turntablePopup.Get("_rewardIndex")];
                Assert.Equal(reward[0] == 1 ? money + reward[1] : money, _model.money, 6);
                Assert.Equal(reward[0] == 2 ? gems + reward[1] : gems, _market.GetGems());
            }
            // After six spins the count is 0 and both the spin button and the main menu's
            // turntable button are hidden.
            Assert.Equal("今日剩余领取次数：0", Text(_ui.turntablePopup, "_leftTimesLabel"));
            Assert.False(((Component)_ui.turntablePopup.Get("WatchVideoButton")).gameObject.activeSelf);
            Assert.False(((Component)_ui.mainMenu.Get("_turntableButton")).gameObject.activeSelf);
        }

        [Fact]
        public void ShopVideoPackPaysAndMovesOnAndLabelPopupClosesWithItsAction()
        {
            Tap("shopButton");
            // A skipped video pays nothing.
            zaltanix.video.VideoAdSystem.Watched = false;
            Tap("GEMS_VIDEO_1");
            Assert.Equal(0, _market.GetGems());
            zaltanix.video.VideoAdSystem.Watched = true;

            Tap("GEMS_VIDEO_1");
            // The first video pack pays 5 gems and moves curshopindex to 1, so that pack can no
            // longer be tapped. The second pack raises the label to 10.
            Assert.Equal(5, _market.GetGems());
            Assert.Equal(1, PlayerPrefs.GetInt("curshopindex"));
            Assert.False(Engine.Tap("GEMS_VIDEO_1"));
            Tap("GEMS_VIDEO_2");
            Assert.Equal("10", Text(_ui.shopMenu, "_gemsLabel"));

            bool closed = false;
            // Closing the label popup runs the action passed to ShowLabelPopup.
            _ui.Popups.ShowLabelPopup("UI_ERROR_TITLE", "UI_ERROR_DESCRIPTION", () => closed = true);
            Tap("closeButton");
            Assert.True(closed);
        }
    }
}
