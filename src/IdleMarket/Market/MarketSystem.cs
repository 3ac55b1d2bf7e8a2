/*
 * Keeps the running market's MarketModel and makes most of the changes to it: money, generator
 * levels, employees, research, evolution, statistics and the queues of people ids. Init must run
 * first with the model, because nearly every member reads _model. A purchase checks money,
 * subtracts the price, changes the generator model, records quest statistics, notifies the message
 * bus and refreshes views; when a view reports a visual change, pathfinding is managed again.
 * Offline earnings come from SimulateMarketProduction, which splits the time away into manager and
 * video-boost spans, sums CalculateProduction over them, and then lets PopulateMarket spend part
 * of that sum on customers it places in the scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Zenject;

using Zaltanix.Core.Game.Audio;
using Zaltanix.Messaging;
using Zaltanix.Frameworks.Achievements.Systems;

using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Parking;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.VIP;
using Zaltanix.IdleMarket.UI.GeneralManager;
using Zaltanix.IdleMarket.PathFinding;

namespace Zaltanix.IdleMarket.Market
{
    public class MarketSystem : MonoBehaviour
    {
        /// <summary>
        /// Init uses this only to deactivate its GameObject.
        /// </summary>
        [SerializeField]
        Timer _timer;

        /// <summary>
        /// Target of most visual calls; the notification methods check it for null before use.
        /// </summary>
        [SerializeField]
        MarketView _view;

        /// <summary>
        /// AddMoney uses this to show a money popup where the paying person stands.
        /// </summary>
        [SerializeField]
        public MarketVisualFeedbackSystem VisualFeedback;

        [Inject]
        MarketGameStaticModel _marketStaticModel;

        [Inject]
        AudioSystem _audioSystem;

        [Inject]
        IAchievementSystem _achievementSystem;

        [Inject]
        public PeopleSystem PeopleSystem;

        /// <summary>
        /// RefreshGeneratorControllers takes generator controllers from this pool, and
        /// DeleteAllGenerators gives them back.
        /// </summary>
        [Inject(Id = "gameplay")]
        GameObjectPool _gameplayPool;

        [Inject]
        CheckoutSystem _checkoutSystem;

        [Inject]
        PathFindingSystem _pathFindingSystem;

        [Inject]
        CarSystem _carSystem;

        [Inject]
        SaveSystem _saveSystem;

        [Inject]
        QuestController _questController;

        [Inject]
        protected UISystem _uiSystem;

        [Inject(Id = "localplayer")]
        protected MarketGameDynamicModel GameDynamicModel { get; private set; }

        [Inject(Id = "localplayer")]
        protected zaltanix.corebase.user.UserModel UserModel { get; private set; }
        /// <summary>
        /// Assigned only in Init; members that read it before then dereference null.
        /// </summary>
        MarketModel _model;

        [Inject]
         protected IMessageBus MessageBus { get; private set; }

        /// <summary>
        /// Init sets this to true. PopulateMarket checks it before it creates any car.
        /// </summary>
        public bool IsCarSpawnEnabled { get; private set; }

        public MarketView View { get { return _view; } }

        public ParkingController parkingController { get { return _model.parkingController; } }

        /// <summary>
        /// Only a flag: SubscribeToEvents and UnSubscribeToEvents flip it and attach no handlers.
        /// </summary>
        public bool IsSubscribedToEvents { get; private set; }

        /// <summary>
        /// Seconds the general manager keeps the market running offline: level 0 gives 3600, level
        /// 2 gives 10800. Reading it calls GetGeneralManagerLevel, which also writes a statistic.
        /// </summary>
        public int GeneralManagerTime => 3600 * (GetGeneralManagerLevel() + 1);

        /// <summary>
        /// Returns the GENERAL_MANAGER premium research level and, as a side effect, sets
        /// MANAAGER_OFFLINE to 2 + 2 × level on every call.
        /// </summary>
        public int GetGeneralManagerLevel()
        {
            // A missing research entry and level 0 are handled the same way: the statistic becomes
            // 2 and the result is 0.
            if (GameDynamicModel.GetPremiumResearch("GENERAL_MANAGER") == null ||
               GameDynamicModel.GetPremiumResearch("GENERAL_MANAGER").level == 0)
            {
                SetStatistic(QuestConstants.MANAAGER_OFFLINE, 2);
                return 0;
            }
            else
            {
                // For example, level 3 stores 8 and returns 3.
                SetStatistic(QuestConstants.MANAAGER_OFFLINE, (GameDynamicModel.GetPremiumResearch("GENERAL_MANAGER").level * 2) + 2);
                return GameDynamicModel.GetPremiumResearch("GENERAL_MANAGER").level;
            }
        }

        /// <summary>
        /// Ten hours in seconds, 36000.
        /// </summary>
        public const int PRO_MANAGER_TIME = 60 * 60 * 10;
        /// <summary>
        /// Two hours in seconds, 7200. Init uses this when it rebuilds a negative balance.
        /// </summary>
        public const int FREE_MANAGER_TIME = 60 * 60 * 2;

        public double GetTotalMoneyPerMinute()
        {
            return _model.TotalProductionPerMinute;
        }

        public int PeoplePurchasingInMarketCount
        {
            get
            {
                return PeopleSystem.PeoplePurchasingCount;
            }
        }

        /// <summary>
        /// True when at least one shop is not built, is unlocked (the previous selling point is
        /// built or there is none) and costs no more than the current money. Tick reads this on
        /// every call.
        /// </summary>
        public bool CanBuildNewShop
        {
            get
            {
                var zones = _model.zones;
                foreach (var zone in zones.Values)
                {
                    if (zone.isShop && !zone.IsBuilt && IsShopUnlocked(zone.id) && _model.money >= zone.BuildCost)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool CanBuildBakery
        {
            get
            {
                // The indexer throws KeyNotFoundException if the zones have no BAKERY entry.
                var zone = _model.zones["BAKERY"];
                return _model.money >= zone.BuildCost;
            }
        }

        /// <summary>
        /// Zero-based top evolution: with 5 configured evolutions, the highest is 4.
        /// </summary>
        public int MaxEvolutionLevel
        {
            get
            {
                return _marketStaticModel.EvolutionCounts - 1;
            }
        }

        /// <summary>
        /// Needs the next evolution to be within range and affordable. With evolution 3 of 5, next
        /// is 4, which is allowed, so the answer depends only on money against its price.
        /// </summary>
        public bool CanEvolveMarket
        {
            get
            {
                var model = GetModel();
                var nextEvolution = model.evolution + 1;

                if (nextEvolution > MaxEvolutionLevel)
                {
                    return false;
                }

                if (nextEvolution >= _marketStaticModel.EvolutionCounts)
                {
                    return false;
                }
                var nextCost = _marketStaticModel.GetMarketEvolutionFor(nextEvolution).price;
                if (GetModel().money < nextCost)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Must be called before the rest of this class is used. It binds the model, turns car
        /// spawning on, builds the view, rebuilds the evolution multiplier and starts quests.
        /// </summary>
        public void Init(MarketModel model)
        {
            _model = model;
            IsCarSpawnEnabled = true;

            _view.Init(model);

            // The multiplier is rebuilt from 1 on each Init, so repeated Init calls do not
            // compound it. Each evolution reached multiplies in its own multiplier: evolution 2
            // with multipliers 2 and 3 for levels 1 and 2 gives 6.
            _model.evolutionMultiplier = 1;
            for (int i = 0; i < _model.evolution; i++)
            {
                // Index i + 1 means the multiplier of evolution 0 is never applied.
                _model.evolutionMultiplier *= _marketStaticModel.GetMarketEvolutionFor(i + 1).multiplier;
            }
           
            // Quests get this system and the dynamic model here. Every later statistic write calls
            // UpdateQuestProgress on this controller.
            _questController.Init(this, GameDynamicModel);
            _timer.gameObject.SetActive(false);

            // A negative balance is replaced, not patched: with a production of 5 per second it
            // becomes 5 × 7200 = 36000.
            if (_model.money < 0)
            {
                Debug.LogError("#Market# Found money lower than 0. This should not happen. Resetting money. Simulating 2 hours of production.");
                _model.money = CalculateEarnedMoneyByDuration(FREE_MANAGER_TIME);
            }

            // Raised last, so listeners see a model that is already set up.
            MessageBus.Notify(new GameStartedEvent());

        }

        /// <summary>
        /// Calling this again first unsubscribes and then sets the flag, so the flag ends up true
        /// either way.
        /// </summary>
        public void SubscribeToEvents()
        {
            if (IsSubscribedToEvents)
            {
                UnSubscribeToEvents();
            }

            IsSubscribedToEvents = true;
        }

        public void UnSubscribeToEvents()
        {
            if (IsSubscribedToEvents)
            {
                IsSubscribedToEvents = false;
            }

        }

        /// <summary>
        /// Returns the live value collection of the people dictionary, so later adds and removes
        /// show through. Changing the dictionary while this collection is being enumerated throws.
        /// </summary>
        public Dictionary<int, PeopleModel>.ValueCollection GetPeopleList()
        {
            return _model.people.Values;
        }
        public void EnableCarSpawn()
        {
            IsCarSpawnEnabled = true;
        }
        public void DisableCarSpawn()
        {
            IsCarSpawnEnabled = false;
        }
        public double GetMoney()
        {
            return _model.money;
        }

        public int GetAvailableZones()
        {
            return _model.shopsBuilded;
        }

        /// <summary>
        /// The level is clamped to [0, MaxEvolutionLevel]: -1 reads evolution 0 and 99 reads the
        /// top one.
        /// </summary>
        public double GetEvolutionMultiplier(int evolutionLevel)
        {
            int index = Mathf.Clamp(evolutionLevel, 0, MaxEvolutionLevel);
            return _marketStaticModel.GetMarketEvolutionFor(index).multiplier;
        }

        // evolutionLevel = evolutionLevel to evolve (the next lvl)
        public double GetEvolutionCost(int evolutionLevel)
        {
            // Same clamp as GetEvolutionMultiplier, so an out-of-range level returns the price of
            // the nearest valid evolution.
            int index = Mathf.Clamp(evolutionLevel, 0, MaxEvolutionLevel);
            return _marketStaticModel.GetMarketEvolutionFor(index).price;
        }

        public MarketModel GetModel()
        {
            return _model;
        }
        /// <summary>
        /// Returns null for an unknown zone id instead of throwing.
        /// </summary>
        public GeneratorModel GetGeneratorModel(string zone)
        {
            GeneratorModel generator = null;
            _model.zones.TryGetValue(zone, out generator);
            return generator;
        }

        /// <summary>
        /// Same lookup as GetGeneratorModel, by id.
        /// </summary>
        public GeneratorModel FindModel(string id)
        {
            GeneratorModel generator = null;
            _model.zones.TryGetValue(id, out generator);
            return generator;
        }

        /// <summary>
        /// Returns null when no controller exists for the id yet, for example before
        /// RefreshGeneratorControllers has run.
        /// </summary>
        public GeneratorControllerBase FindController(string id)
        {
            GeneratorControllerBase ctrl = null;
            _model.generatorControllers.TryGetValue(id, out ctrl);
            return ctrl;
        }

        /// <summary>
        /// Null when there is no controller; otherwise whatever view the controller holds.
        /// </summary>
        public GeneratorViewBase FindView(string id)
        {
            GeneratorControllerBase ctrl = FindController(id);
            if (ctrl == null)
            {
                return null;
            }

            return ctrl.View;
        }

        public bool IsShopBuilt(string shopId)
        {
            // An unknown shop id counts as not built.
            return GetGeneratorModel(shopId)?.IsBuilt ?? false;
        }

        public bool IsShopUnlocked(string shopId)
        {
            GeneratorModel shop = GetGeneratorModel(shopId);
            // A shop with no previous selling point counts as unlocked.
            return _model.FindPreviousSellingPoint(shop)?.IsBuilt ?? true;
        }

        public GeneratorModel GetParkingModel()
        {
            return _model.parkingModel;
        }

        /// <summary>
        /// Puts the market into a preset tutorial state: evolution 2, four shops built, and BAKERY,
        /// MEAT and FISH at level 1 with matching statistics. It then refreshes visuals and saves.
        /// </summary>
        public void TutorialStart()
        {
            var bakeryModel = _model.zones["BAKERY"];
            var meatModel = _model.zones["MEAT"];
            var fishModel = _model.zones["FISH"];

            _model.evolution = 2;
            _model.shopsBuilded = 4;
            SetStatistic(QuestConstants.REACH_EVOLUTION, _model.evolution);

            bakeryModel.level = 1;
            meatModel.level = 1;
            fishModel.level = 1;

            SetStatistic(QuestConstants.GetBuildStatistic("BAKERY"), 1);
            SetStatistic(QuestConstants.GetBuildStatistic("MEAT"), 1);
            SetStatistic(QuestConstants.GetBuildStatistic("FISH"), 1);

            RefreshMarketVisuals();
            _saveSystem.Save(false);
        }

        /// <summary>
        /// Sets back what TutorialStart set: evolution 0, one shop built, and the three shops and
        /// their statistics at 0. Unlike TutorialStart it neither refreshes visuals nor saves.
        /// </summary>
        public void TutorialEnd()
        {
            var bakeryModel = _model.zones["BAKERY"];
            var meatModel = _model.zones["MEAT"];
            var fishModel = _model.zones["FISH"];

            _model.evolution = 0;
            _model.shopsBuilded = 1;
            SetStatistic(QuestConstants.REACH_EVOLUTION, 0);

            bakeryModel.level = 0;
            meatModel.level = 0;
            fishModel.level = 0;

            SetStatistic(QuestConstants.GetBuildStatistic("BAKERY"), 0);
            SetStatistic(QuestConstants.GetBuildStatistic("MEAT"), 0);
            SetStatistic(QuestConstants.GetBuildStatistic("FISH"), 0);
        }

        /// <summary>
        /// Buys one level for the zone at the price of its current level. It returns false and
        /// changes nothing when money is short. An unknown zone throws at the dictionary indexers.
        /// </summary>
        public bool LevelUpGenerator(string zone, bool updateVisuals = true)
        {
            var generatorModel = _model.zones[zone];
            var generatorController = _model.generatorControllers[zone];

            var pastLevel = generatorModel.level;
            var price = generatorModel.GetLevelUpPriceForLevel(pastLevel);


            // If the market has enough money available
            if (_model.money >= price)
            {
                _model.money -= price;

                // The new level is written before the branches below, so they compare against the
                // level after the purchase.
                generatorModel.level = pastLevel + 1;

                //If its not built, It must be build
                if (_model.zones[zone].isShop && generatorModel.level == 1)
                {
                    // Reaching level 1 on a shop counts as building it: the built counter goes up,
                    // ShopBuildEvent fires, the build statistic grows and the game is saved.
                    _model.shopsBuilded++;

                    MessageBus.Notify(new ShopBuildEvent(generatorController as GeneratorController));
                    AddToStatistic(QuestConstants.GetBuildStatistic(zone), 1);
                    _saveSystem.Save(false);
                }
                // Else its just a level up
                else if (_model.zones[zone].isShop)
                {
                    // Levels after the first only record the level reached.
                    SetStatistic(QuestConstants.GetReachLevelStatistic(zone), generatorModel.level);
                }

                // The achievement id is the zone id itself.
                SendAchievementIfNotUnlocked(zone);

                //Refresh Visuals
                bool hasVisualChange = generatorController.BuildOrLevelUp(updateVisuals);

                // With updateVisuals false, the controller still runs BuildOrLevelUp(false), but
                // the market-wide refresh and the pathfinding update are skipped.
                if (updateVisuals)
                {
                    bool hasMarketVisualChange = RefreshMarketVisuals();

                    if (hasVisualChange || hasMarketVisualChange)
                    {
                        OnAnyMarketVisualChanged();
                    }
                }

                // Dispatch events
                if (zone == "PARKING")
                {
                    // PARKING records its level reached and announces the new level.
                    SetStatistic(QuestConstants.GetReachLevelStatistic(zone), generatorModel.level);
                    MessageBus.Notify(new ParkingMarketingUpgradedEvent(pastLevel + 1));
                }
                else if (generatorModel.isCheckout)
                {
                    if (updateVisuals)
                    {
                        // The last character of the zone id is read as the cashier number, so an
                        // id ending in 3 sets CASHIER_HIRE to 3. Convert.ToInt32 throws
                        // FormatException if that character is not a digit.
                        int number = Convert.ToInt32(zone.Substring(zone.Length - 1, 1));
                        SetStatistic(QuestConstants.CASHIER_HIRE, number);
                    }
                    else
                    {
                        // Without visuals, the checkout's level goes into its own level statistic
                        // instead of CASHIER_HIRE.
                        SetStatistic(QuestConstants.GetCashierLevelStatistic(zone), generatorModel.level);
                    }

                    MessageBus.Notify(new HireEmployeeEvent(generatorController as GeneratorController));
                }
                else
                {
                    MessageBus.Notify(new ProductUpgradedEvent(generatorController, pastLevel + 1));
                }

                var newLevel = pastLevel + 1;
                var oldLevel = pastLevel;
                // ShopProductChangedEvent fires only when the new level falls in a different
                // product index than the old one, that is, when the item the zone makes changes.
                if (oldLevel >= 0)
                {
                    var newProductIndex = generatorModel.FindIndexForLevel(newLevel);
                    var oldProductIndex = generatorModel.FindIndexForLevel(oldLevel);
                    if (oldProductIndex != newProductIndex)
                    {
                        MessageBus.Notify(new ShopProductChangedEvent(generatorModel, newProductIndex));
                    }
                }

                return true;
            }

            return false;
        }

        public void BuyEmployeeToGenerator(string zone)
        {
            GeneratorModel shop = _model.zones[zone];
            double cost = shop.GetCostNextEmployee();

            // This needs strictly more money than the cost. When the purchase fails, the events
            // and statistics below do not fire.
            if (_model.money > cost)
            {
                // Money is only deducted after the strict check above, so the balance stays above
                // zero after an employee purchase.
                _model.money -= cost;

                shop.employeesBought += 1;
                // The controller refreshes its visuals and is then initialised again with the same
                // model, so it picks up the new employee count.
                _model.generatorControllers[zone].RefreshVisuals();
                _model.generatorControllers[zone].Init(shop);
            }
            else
            {
                return;
            }

            // Parking tracks its employee total under REACHPARKING_LEVEL. Other zones use their
            // own hire statistic and announce HireEmployeeEvent.
            if (zone == "PARKING")
            {
                MessageBus.Notify(new ParkingUpgradedEvent());
                SetStatistic(QuestConstants.REACHPARKING_LEVEL, shop.TotalEmployees);
            }
            else
            {
                SetStatistic(QuestConstants.GetHireEmployeesStatistic(zone), shop.TotalEmployees);

                var ctrl = FindController(zone);
                MessageBus.Notify(new HireEmployeeEvent(ctrl as GeneratorController));
            }


        }

        /// <summary>
        /// Checks money first and then the research cap; either failure returns false with no
        /// change. On success the level rises, its statistic is set, and only then is the price
        /// deducted.
        /// </summary>
        public bool LevelUpResearch(string zone)
        {
            var generatorModel = _model.zones[zone];
            double price = generatorModel.NextLevelResearchCost;

            if (_model.money < price)
            {
                return false;
            }

            if (generatorModel.researchLevel >= generatorModel.MaxResearchLevel)
            {
                return false;
            }

            generatorModel.researchLevel++;

            SetStatistic(QuestConstants.GetSalaryStatistic(zone), generatorModel.researchLevel);

            _model.money -= price;

            return true;
        }

        /// <summary>
        /// Looks at the head of the checkout queue without removing it; -1 means the queue is
        /// empty.
        /// </summary>
        public int GetNextCheckoutInQueue()
        {
            if (_model.queueCheckout.Count == 0)
            {
                return -1;
            }
            else
            {
                return _model.queueCheckout[0];
            }
        }
        public void RemoveFirstCheckoutQueue()
        {
            // Removes the head; List.RemoveAt throws ArgumentOutOfRangeException on an empty
            // queue, so callers check GetNextCheckoutInQueue first.
            _model.queueCheckout.RemoveAt(0);
        }

        /// <summary>
        /// Takes the first waiting person who has not yet visited zoneBitId out of the queue. It
        /// returns null when there is none, and no one is removed in that case.
        /// </summary>
        public PeopleController GetCustomer(int zoneBitId)
        {
            for (int i = 0; i < _model.queueNextZone.Count; i++)
            {
                // Ids with no controller are skipped and stay queued.
                var ctrl = PeopleSystem.GetControllerFor(_model.queueNextZone[i]);
                if (ctrl != null && !ctrl.HasVisited(zoneBitId))
                {
                    _model.queueNextZone.RemoveAt(i);
                    return ctrl;
                }
            }
            return null;
        }


        /// <summary>
        /// Creates or re-initialises one controller per zone and writes each dictionary key into
        /// the model's id first. Only zones without a controller get a new pooled object, so
        /// repeated calls create no duplicates. A checkout is registered with the checkout system
        /// only when its controller is first created.
        /// </summary>
        public void RefreshGeneratorControllers()
        {
            foreach (var item in _model.zones)
            {
                item.Value.id = item.Key;

                if (!_model.generatorControllers.ContainsKey(item.Key))
                {
                    var generatorController = _gameplayPool.getObject(item.Value.controller).GetComponent<GeneratorControllerBase>();
                    generatorController.Init(item.Value);
                    _model.generatorControllers.Add(item.Key, generatorController);

                    if (item.Value.isCheckout)
                    {
                        _checkoutSystem.AddCheckout(generatorController);
                    }
                }
                else
                {
                    _model.generatorControllers[item.Key].Init(item.Value);
                }
            }
        }

        /// <summary>
        /// Advances every generator controller by deltaTime and adds it to elapsedTime. It then
        /// shows or hides the manager notification from CanBuildNewShop, which scans all zones on
        /// every call.
        /// </summary>
        public void Tick(float deltaTime)
        {
            foreach (var generatorController in _model.generatorControllers.Values)
            {
                generatorController.Tick(deltaTime);
            }

            _model.elapsedTime += deltaTime;

            if (CanBuildNewShop)
            {
                ShowManagerNotification();
            }
            else
            {
                HideManagerNotification();
            }

        }

        public void RemoveFromWaitingZone(int peopleId)
        {
            _model.queueNextZone.Remove(peopleId);
        }

        /// <summary>
        /// The amount is the value PeopleSystem holds for that person; the popup is shown at their
        /// world position.
        /// </summary>
        public void AddMoney(int peopleId)
        {
            double money = PeopleSystem.GetValueFor(peopleId);


            // AddMoneyAmount also adds this money to REACH_MONEY.
            AddMoneyAmount(money);
            var position = PeopleSystem.GetWorldPosition(peopleId);
            VisualFeedback.ShowMoneyFeedback(money, position);
        }

        public void AddMoneyAmount(double money)
        {
            // REACH_MONEY grows by each amount added and never drops when money is spent, so it
            // measures total earnings, not the balance. The event carries both the amount and the
            // new balance.
            _model.money += money;
            AddToStatistic(QuestConstants.REACH_MONEY, money);
            MessageBus.Notify(new MoneyAddedEvent(money, _model.money));
        }

        public int GetGems()
        {
            // Gems live in the user model, not the market model; a missing gems resource throws
            // KeyNotFoundException.
            return UserModel.resources["gems"].Value;
        }

        public void AddGems(int amount)
        {
            UserModel.resources["gems"].Value = UserModel.resources["gems"].Value + amount;
        }

        public void SpendGems(int amount)
        {
            // No balance check happens here; that is left to callers.
            UserModel.resources["gems"].Value = UserModel.resources["gems"].Value - amount;
        }
        public void RemovePeople(int peopleId)
        {
            _model.people.Remove(peopleId);
        }

        public void AddToWaitingZoneQueue(int id)
        {
            // Waiting and checkout queues are lists used first in, first out: adds go to the end
            // and the head is index 0.
            _model.queueNextZone.Add(id);
        }

        public void AddToCheckoutQueue(int id)
        {
            _model.queueCheckout.Add(id);
        }

        public void EnterMarket(int id)
        {
            // A person entering the market leaves the parking count before being placed in the
            // waiting zone.
            _model.InParkingCounter--;
            EnterWaitZone(id);
        }

        public void EnterWaitZone(int id)
        {
            PeopleSystem.SetInWaitingZone(id);
        }

        public void EnterToParking(int newId, PeopleController peopleController, PeopleModel peopleModel)
        {
            // Dictionary.Add throws ArgumentException if the id is already present.
            _model.people.Add(newId, peopleModel);
            peopleController.EnterParking();
        }

        public void EnterVIPZone(PeopleVIPController controller)
        {
            // Registers the VIP by its model's own id, then starts the same parking step as a
            // normal customer.
            _model.people.Add(controller.GetModel().id, controller.GetModel());
            controller.EnterParking();
        }

        public void RefreshDecorations(Action onCompleted)
        {
            // Runs as a coroutine on this component; the view calls onCompleted.
            StartCoroutine(_view.RefreshDecorations(onCompleted));
        }

        public void RefreshGeneratorVisual(string zone)
        {
            var generatorModel = _model.zones[zone];

            // Pathfinding is updated only when the controller reports a visual change.
            if (_model.generatorControllers[zone].RefreshVisuals())
            {
                OnAnyMarketVisualChanged();
            }
        }

        /// <summary>
        /// Refreshes the view, makes the checkout container movable, moves every built zone to its
        /// anchor and shows the manager in the office at max manager level. The return value is
        /// only the view's own change flag; zone moves do not count. GetGeneralManagerLevel also
        /// rewrites its statistic here.
        /// </summary>
        public bool RefreshMarketVisuals()
        {
            Debug.Log("#Market# Refreshing visuals.");

            var hasChanged = _view.RefreshVisuals();
            MakeCheckoutsMovables();

            foreach (var zoneKVP in _model.zones)
            {
                RefreshZoneVisuals(zoneKVP.Key);
            }

            if (GetGeneralManagerLevel() >= GeneralManagerMenu.sMaxManagerLevel)
            {
                _view.ShowManagerInOffice();
            }
            else
            {
                _view.HideManagerInOffice();
            }

            return hasChanged;
        }

        /// <summary>
        /// Moves each checkout view under the checkouts container before making the container
        /// static, so the checkouts become static with it.
        /// </summary>
        void MakeCheckoutsStatic()
        {
            foreach (var zone in _model.zones.Values)
            {
                if (zone != null && zone.isCheckout)
                {
                    var generatorView = FindView(zone.id);
                    if (generatorView != null)
                    {
                        generatorView.transform.SetParent(_view.CheckoutsContainer.transform);
                    }
                }
            }

            _view.CheckoutsContainer.MakeStatic();
        }

        void MakeCheckoutsMovables()
        {
            _view.CheckoutsContainer.MakeMovable();

        }

        public void RefreshZoneVisuals(string zoneId)
        {
            var generatorModel = _model.zones[zoneId];
            // Zones at level 0 are not built and are left where they are.
            if (generatorModel.level > 0)
            {
                var pos = _view.GetTransformFor(generatorModel.id);
                if (pos != null)
                {
                    _model.generatorControllers[generatorModel.id].SetPosition(pos);
                }
                else
                {
                    // An anchor missing from the view is logged, and the controller keeps its old
                    // position.
                    Debug.LogError("No pos for " + generatorModel.id);
                }
            }
        }

        private void OnAnyMarketVisualChanged()
        {
            Debug.Log("Some visual of the market has changed. Updating pathfinding.");
            // Triggered after any market layout change, since moved generators can change walkable
            // routes.
            _pathFindingSystem.Manage();
        }

        public bool RefreshGeneratorVisuals(GeneratorController generator)
        {
            return generator.RefreshVisuals();
        }

        public Transform GetExitTransform()
        {
            return _view.GetExitTransform();
        }

        public Vector3 GetRandomWaitingPosition()
        {
            return _view.GetRandomWaitingPosition();
        }

        public Vector3 GetRandomCheckoutWaitingPosition()
        {
            return _view.GetRandomCheckoutWaitingPosition();
        }

		public Transform[] GetVIPGemsPathPoints()
        {
            return _view.GetVIPGemsPathPoints();
        }

		public Transform[] GetVIPMoneyPathPoints()
        {
            return _view.GetVIPMoneyPathPoints();
        }

        public double CalculateEarnedMoneyByDuration(int seconds)
        {
            // Linear estimate: 2.5 per second over 600 seconds gives 1500.
            return _model.TotalProductionPerSecond * seconds;
        }

        /// <summary>
        /// Offline earnings between two timestamps in seconds, added to moneyPending. It returns 0,
        /// without moneyPending, when the range is empty or reversed. It also changes
        /// customersServed, employee countdowns and, through PopulateMarket, the people in the
        /// scene.
        /// </summary>
        public double SimulateMarketProduction(int startTimestamp, int endTimestamp)
        {
            if (startTimestamp >= endTimestamp)
            {
                return 0;
            } 

            int managerTime = GeneralManagerTime;

            // Time total to simulate
            int totalTime = endTimestamp - startTimestamp;

            // Boost seconds left when the player went away; this can be larger than the time away.
            int videoDuration = Math.Max(0, _model.finishVideoPowerUpTimestamp - startTimestamp);
           
            // True when the time away outlasted the manager. For example, 5000 s away with a 3600
            // s manager gives 3600 s with the manager and 1400 s without.
            bool completeSimulation = totalTime > managerTime;

            // Time simulating with enabled manager
            int timeToSimulate = Math.Min(totalTime, managerTime);

            // Time simulating with disabled manager
            int timeToSimulateWithoutManager = totalTime - timeToSimulate;

            int boostedTimeToSimulate = 0;
            int boostedTimeToSimulateWithoutManager = 0;

            double earnedMoney = _model.moneyPending;

            // Effective clients per minute of this market configuration
            double effectiveCheckoutCustomersPerMin = _checkoutSystem.GetCheckoutsClientPerMin();
            double totalSlotsPerMinute = parkingController.GetProduction();
            // Share of checkout capacity that parking can fill, capped at 1: 30 slots per minute
            // against 60 checkout customers per minute gives 0.5.
            double ratio = Math.Min(totalSlotsPerMinute / effectiveCheckoutCustomersPerMin, 1);

            float totalSlots = parkingController.TotalSlotsCount;
            // With ratio 0.5 and 20 slots, 10 people are placed back into the market at the end.
            int clientsLeft = (int)Math.Floor(ratio * totalSlots);

            // If parking has more slots than market can serve, they are wasted
            int effectiveCheckoutCustomers = (int)Math.Floor(Math.Min(effectiveCheckoutCustomersPerMin, totalSlotsPerMinute) / 60.0f * timeToSimulate);
            // Customers served during the manager span: min(60, 30) / 60 × 3600 s gives 1800.
            _model.customersServed += effectiveCheckoutCustomers;

            // Create a clone of the clients that can can pass through each zone for the time with the manager and the time after it
            Dictionary<string, int> effectiveClientsLeft = new Dictionary<string, int>();
            Dictionary<string, int> effectiveClientsLeftWithoutManager = new Dictionary<string, int>();
            foreach (var zone in _model.zones)
            {
                // While the manager runs, each zone can sell at most the customers the checkouts
                // could serve in that time.
                effectiveClientsLeft[zone.Key] = effectiveCheckoutCustomers;
                // After the manager stops, each shop can sell at most one unit, shared across all
                // the spans without the manager.
                effectiveClientsLeftWithoutManager[zone.Key] = 1;
            }

          
            // Simulate time in which video power up is active            
            if (videoDuration >= timeToSimulate)
            {
                // The boost is taken from the start of the absence, so it uses the manager span
                // first. Continuing the example, a 4000 s boost covers all 3600 s and leaves 0
                // unboosted.
                boostedTimeToSimulate = timeToSimulate;
                timeToSimulate = 0;
            }
            else
            {
                boostedTimeToSimulate = videoDuration;
                timeToSimulate -= boostedTimeToSimulate;
            }

            if (videoDuration >= totalTime)
            {
                // The boost outlasts the whole absence, so every second without the manager is
                // boosted too.
                boostedTimeToSimulateWithoutManager = totalTime - boostedTimeToSimulate;
                timeToSimulateWithoutManager = 0;
            }
            else if (videoDuration > managerTime)
            {
                // The boost runs past the manager span: 4000 − 3600 = 400 boosted seconds, and
                // 1400 − 400 = 1000 plain seconds without the manager.
                boostedTimeToSimulateWithoutManager = videoDuration - boostedTimeToSimulate;
                timeToSimulateWithoutManager -= boostedTimeToSimulateWithoutManager;
            }

            // Simulate production
            if (completeSimulation)
            {
                // Simulate exact amount of units produced while manager was active
                if (timeToSimulate == 0)
                {
                    // CalculateProduction changes employee countdowns, so spans are passed in time
                    // order: the boosted part comes before the plain one.
                    earnedMoney += CalculateProduction(boostedTimeToSimulate, effectiveClientsLeft, true);
                }
                else if (boostedTimeToSimulate == 0)
                {
                    earnedMoney += CalculateProduction(timeToSimulate, effectiveClientsLeft);

                }
                else
                {
                    earnedMoney += CalculateProduction(boostedTimeToSimulate, effectiveClientsLeft, true);
                    earnedMoney += CalculateProduction(timeToSimulate, effectiveClientsLeft);
                }

                // And simulate exact amount of units produced while manager time finished
                if (boostedTimeToSimulateWithoutManager == 0)
                {
                    // Without the manager, the calls share effectiveClientsLeftWithoutManager, so
                    // the one-unit cap per shop holds across both spans.
                    earnedMoney += CalculateProduction(timeToSimulateWithoutManager, effectiveClientsLeftWithoutManager);
                }
                else if (timeToSimulateWithoutManager == 0)
                {
                    earnedMoney += CalculateProduction(boostedTimeToSimulateWithoutManager, effectiveClientsLeftWithoutManager, true);

                }
                else
                {
                    earnedMoney += CalculateProduction(boostedTimeToSimulateWithoutManager, effectiveClientsLeftWithoutManager, true);
                    earnedMoney += CalculateProduction(timeToSimulateWithoutManager, effectiveClientsLeftWithoutManager);
                }
                
            }
            else
            {
                // Simulate exact amount of units produced while manager was active
                if (timeToSimulate == 0)
                {
                    // Here the absence fits inside the manager time, so there is no span without
                    // the manager to add.
                    earnedMoney += CalculateProduction(boostedTimeToSimulate, effectiveClientsLeft, true);
                }
                else if (boostedTimeToSimulate == 0)
                {
                    earnedMoney += CalculateProduction(timeToSimulate, effectiveClientsLeft);

                }
                else
                {
                    earnedMoney += CalculateProduction(boostedTimeToSimulate, effectiveClientsLeft, true);
                    earnedMoney += CalculateProduction(timeToSimulate, effectiveClientsLeft);
                }
            }

            // While the manager is active, compensate the time passed removing the people that
            // should left using the checkouts.
            clientsLeft += (int)Math.Round(totalSlotsPerMinute);

            // Finally populate the market up to the point it can handle, only if the manager covered the whole time away
            PopulateMarket(clientsLeft, ref earnedMoney, !completeSimulation);

            return earnedMoney;
        }

        /// <summary>
        /// Returns the total of money earned producing a certain amount of time using the effective clients left
        /// Effective clients is the amount of people left that can pass through a zone
        /// </summary>
        private double CalculateProduction (float timeToProduce, Dictionary<string, int> effectiveClientLeft, bool videoActive = false)
        {
            double moneyEarned = 0;

            foreach (var generator in _model.zones)
            {
                var generatorModel = generator.Value;
                int numUnitsProduced = 0;

                if (generatorModel.isShop && generatorModel.IsBuilt)
                {
                    for (int i = 0; i < generatorModel.TotalEmployees; i++)
                    {
                        var employee = generatorModel.shopEmployees[i];

                        float previousCountDown = employee.timeToEndProduction;
                        float fullCountdown = (float)generatorModel.TimeToProduce;
                        // With a span of 10 s, a countdown of 2 and a full cycle of 3, this gives
                        // floor(8 / 3) = 2 units.
                        int unitsProduced = Mathf.FloorToInt((timeToProduce - previousCountDown) / fullCountdown);
                        
                        if (unitsProduced <= 0)
                        {
                            // The employee finishes nothing in this span, so its countdown only
                            // advances. It goes negative when the span ends the unit in progress but not another.
                            employee.timeToEndProduction -= timeToProduce;
                        }
                        else
                        {
                            // In the same example the countdown becomes 8 % 3 = 2.
                            employee.timeToEndProduction = (timeToProduce - previousCountDown) % fullCountdown;
                            numUnitsProduced += unitsProduced;
                        }
                    }

                    // Adjust the number of units made by this shop's employees depending on the minimum between the units produced 
                    // and the max amount of clients that can pass through the generator

                    int minimumUnits = Math.Min(numUnitsProduced, effectiveClientLeft[generator.Key]);
                    // Spent budget carries over to later calls that share this dictionary.
                    effectiveClientLeft[generator.Key] -= minimumUnits;

                    double unitValue = 0;

                    if (!videoActive)
                    {
                        unitValue = generatorModel.GetCurrentProductionWithNoVideo();
                    } 
                    else
                    {
                        unitValue = generatorModel.GetCurrentProductionWithVideo();
                    }
                    moneyEarned += minimumUnits * unitValue;
                }                
            }

            return moneyEarned;
        }

        /// <summary>
        /// Places up to clientsToPlace customers onto busy shop employees, then, if allowed, parks
        /// new cars and routes their people. moneyEarned is reduced by the value those people
        /// carry, so the money is not counted twice.
        /// </summary>
        private void PopulateMarket(int clientsToPlace, ref double moneyEarned, bool populateParking = true)
        {
            foreach (var generator in _model.zones)
            {
                var generatorModel = generator.Value;

                //We start from 0 to check if it employees are available
                if (generatorModel.isShop && generatorModel.IsBuilt)
                {
                    for (int i = 0; i < generatorModel.TotalEmployees; i++)
                    {
                        var employee = generatorModel.shopEmployees[i];

                        if (employee.timeToEndProduction > 0 && clientsToPlace > 0 && parkingController.HasAvailableSlot && IsCarSpawnEnabled)
                        {
                            var peopleParked = CreateNewCarWithPeopleParked(1);
                            (_model.generatorControllers[generator.Key] as GeneratorController).SetPeopleOnEmployee(employee, peopleParked[0]);
                            clientsToPlace--;
                        }
                    }
                }
            }

            List<CheckoutController> createdCheckouts = new List<CheckoutController>();
            List<GeneratorModel> createdShops = new List<GeneratorModel>();

            // Search for available checkouts to place people on 
            foreach (var generator in _model.zones)
            {
                var generatorModel = generator.Value;

                if (generatorModel.isCheckout && generatorModel.IsBuilt)
                {
                    CheckoutController ctrl = _model.generatorControllers[generator.Key] as CheckoutController;
                    createdCheckouts.Add(ctrl);
                }
                else if (generatorModel.isShop && generatorModel.IsBuilt)
                {
                    createdShops.Add(generatorModel);
                }
            }

            // Both lists are built before this early return, but only the second pass uses them.
            if (!populateParking || !IsCarSpawnEnabled)
            {
                return;
            }

			// If, after checking all checkouts and all employees, we still have clients to place they will visit a shop
			// First we create new cars that will be parked
			for (int i = 0; i < clientsToPlace; i++)
			{
                if (!parkingController.HasAvailableSlot)
                {
					// Placement stops at the first full parking, and any clients still unplaced
					// are dropped.
					break;
				}

                var newPeople = CreateNewCarWithPeopleParked(1);
                foreach (var p in newPeople)
                {
                    foreach (var shop in createdShops)
                    {
                        int maxVisitRate = 100;

                        // Shops are checked in zone order; the first shop whose bitId exceeds 100
                        // ends the visits for this person.
                        if (shop.bitId > maxVisitRate)
                        {
                            break;
                        }

                        // Random.Range with int bounds returns 0 to 99, so a shop with bitId 10 is
                        // visited when the roll is 11 to 99, 89 times in 100.
                        if (UnityEngine.Random.Range(0, maxVisitRate) > shop.bitId)
                        {
                            var value = shop.GetCurrentProduction();

                            // The value a person carries is moved out of the offline earnings, so
                            // it is paid later at a checkout and not counted twice. If the
                            // earnings cannot cover a visit, the person visits no more shops.
                            if (moneyEarned > value)
                            {
                                p.MarkHasVisited(shop.bitId);
                                p.AddValue(value);
                                moneyEarned -= value;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    int checkoutRoll = UnityEngine.Random.Range(0, 100);
                    // Rolls 0 to 39, 40 times in 100, try a checkout queue, choosing checkouts in
                    // turn by the loop index; a full checkout or any other roll sends the person
                    // to the waiting zone.
                    if (checkoutRoll < 40)
                    {
                        int spot = i % createdCheckouts.Count;
                        var checkout = createdCheckouts[spot];

                        if (checkout.CanPlaceNew())
                        {
                            checkout.SetPeopleOnQueue(p);
                        }
                        else
                        {
                            EnterToMarket(p.GetId());
                            p.TeleportToWaitZone();
                        }
                    } 
                    else
                    {
                        EnterToMarket(p.GetId());
                        p.TeleportToWaitZone();
                    }
					
				}
            }
        }

        /// <summary>
        /// Credits the person's value, which also updates REACH_MONEY and shows a popup, and only
        /// then pays and sends them to the exit.
        /// </summary>
        public void Checkout(int peopleId)
        {
            // Analysis
            _model.customersServed++;

            AddMoney(peopleId);
            PeopleSystem.PayInCheckout(peopleId);
            PeopleSystem.GoToExit(peopleId);
        }
        public void ExitMarket(int peopleId)
        {
            PeopleSystem.ExitMarket(peopleId);
        }
        public void EnterToMarket(int id)
        {
            EnterMarket(id);
		}
        public CarController CreateNormalCarWithPeople(int peopleAmount = 1)
        {
            List<PeopleController> people = new List<PeopleController>();

            // Each person is added to the car before StartParking, so the car parks with everyone
            // already aboard.
            CarController carController = _carSystem.CreateNormalCar();

            for (int i = 0; i < peopleAmount; i++)
            {
                PeopleController peopleController = PeopleSystem.CreateNormalClient();
                carController.AddPeople(peopleController);
                people.Add(peopleController);
            }

            carController.StartParking();

            return carController;
        }

        public CarVIPController CreateVIPCarWithPeople(int peopleAmount = 1)
        {
            List<PeopleController> people = new List<PeopleController>();

            CarVIPController carController = _carSystem.CreateVipCar();

            for (int i = 0; i < peopleAmount; i++)
            {
                PeopleController peopleController = PeopleSystem.CreateVIPClient();
                carController.AddPeople(peopleController);
                people.Add(peopleController);
            }

            carController.StartParking();

            return carController;
        }

        public List<PeopleController> CreateNewCarWithPeopleParked(int peopleAmount = 1)
        {
            // Skips the drive by forcing the car parked and returns the people list from the car's
            // model.
            CarController carController = CreateNormalCarWithPeople(peopleAmount);
            carController.ForceParked();
            return carController.Model.peopleInside;
        }

        public void PeopleDispatched(int id, double value)
        {
            // The value is attached before the person moves on to the waiting zone.
            PeopleSystem.AddValueTo(id, value);
            EnterWaitZone(id);
        }

        public void ForceExitWaitingZone(int id)
        {
            PeopleSystem.ForceExitWaiting(id);
        }

        /// <summary>
        /// Does nothing while readyToEvolve is true, so further calls do nothing until the flag is
        /// false again. A balance below the price, or equal to it, is set to 0 instead of going
        /// negative, and the evolution still goes up by one.
        /// </summary>
        public void BuyEvolution()
        {
            if (!_model.readyToEvolve)
            {
                double cost = _marketStaticModel.GetMarketEvolutionFor(_model.evolution + 1).price;

                if (_model.money > cost)
                {
                    _model.money -= cost;
                }
                else
                {
                    _model.money = 0;
                }

                _model.evolution += 1;
                _model.readyToEvolve = true;

                // Achievement unlock
                for (int i = 1; i <= _model.evolution; i++)
                {
                    SendAchievementIfNotUnlocked("EVOLUTION_" + i);
                }

                MessageBus.Notify(new MarketEvolvedEvent(_model.evolution));
            }
        }

        public void DeleteAllGenerators()
        {
            // Each controller is reset before it goes back to the pool; the dictionary is then
            // replaced by a new empty one.
            foreach (GeneratorControllerBase controller in _model.generatorControllers.Values)
            {
                controller.Reset();
                _gameplayPool.unloadObject(controller.gameObject);
            }
            _model.generatorControllers = new Dictionary<string, GeneratorControllerBase>();
        }

        void PlayRandomCheckout()
        {
            int randomCheckOut = 0;
            string randomCheckOutSound = string.Empty;
            // The int roll 0 to 99 stored as a float: values 0 to 5, 6 in 100, pick the happy
            // sound.
            float probabilityClient = UnityEngine.Random.Range(0, 100);

            if (probabilityClient <= 5.0f)
            {
                randomCheckOutSound = "happy_client_";
            }
            else
            {
                randomCheckOutSound = "cash_register_";
            }

            // Variant 1 to 4, since the int upper bound is exclusive, giving names such as
            // cash_register_3.
            randomCheckOut = UnityEngine.Random.Range(1, 5);
            _audioSystem.Play(randomCheckOutSound + randomCheckOut );
        }

        void SendAchievementIfNotUnlocked(string id)
        {
            if (!_achievementSystem.IsUnlocked(id))
            {
                _achievementSystem.Unlock(id);
            }
        }

        /// <summary>
        /// Sums amounts, creating the key on first use; each call also updates quest progress.
        /// </summary>
        public void AddToStatistic(string statName, double amount)
        {
            if (!_model.statistics.ContainsKey(statName))
            {
                _model.statistics.Add(statName, amount);
            }
            else
            {
                _model.statistics[statName] += amount;
            }

            _questController.UpdateQuestProgress();
        }

        /// <summary>
        /// This function adds or changes absolute statistics 
        /// like seconds passed or other parameters that cannot be summed
        /// </summary>
        public void SetStatistic(string statName, double absoluteValue)
        {
            // Overwrites instead of summing, so the last written value wins.
            if (!_model.statistics.ContainsKey(statName))
            {
                _model.statistics.Add(statName, absoluteValue);
            }
            else
            {
                _model.statistics[statName] = absoluteValue;
            }

            _questController.UpdateQuestProgress();
        }

        /// <summary>
        /// Counter shortcut: the first call stores 1 and each later call adds 1.
        /// </summary>
        public void AddStatistic(string statName)
        {
            if (!_model.statistics.ContainsKey(statName))
            {
                _model.statistics.Add(statName, 1);
            }
            else
            {
                _model.statistics[statName] += 1;
            }
            _questController.UpdateQuestProgress();
        }

        /// <summary>
        /// Any missing key starting with HIRE_EMPLOYEES_ returns 1, ignoring defaultValue.
        /// </summary>
        public double GetStatistic(string statName, double defaultValue = 0)
        {
            if (_model.statistics.ContainsKey(statName))
            {
                return _model.statistics[statName];
            }
            else
            {
                //Bakery was the default build to 1
                if (statName.StartsWith("HIRE_EMPLOYEES_"))
                {
                    return 1;
                }
                else
                {
                    return defaultValue;
                }
            }
        }

        /// <summary>
        /// Called from Tick whenever a shop can be built; it returns quietly if the view is gone.
        /// </summary>
        public void ShowManagerNotification()
        {
            if (_view == null)
                return;

            _view.ShowManagerNotification();
        }

        /// <summary>
        /// The hiding counterpart, with the same null guard.
        /// </summary>
        public void HideManagerNotification()
        {
            if (_view == null)
                return;

            _view.HideManagerNotification();
        }
    }
}
