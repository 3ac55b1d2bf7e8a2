/*
 * Tracks VIP customers and VIP cars, decides when a new one may appear, rolls each VIP's reward
 * and pays it out. Tick counts time while the VIP zone holds no person and no car, and asks the
 * market to create a VIP car with people once the spawn delay is reached; CreatePerson then resets
 * the timer and draws the next delay. Each person gets one random tier from the current
 * evolution's template, and that tier sets both its money multiplier and the next delay; the
 * reward type is money or gems. Gem amounts are fetched from the server asynchronously, and the
 * reward falls back to money when the server gives none. Claiming a car pays every passenger, with
 * gems through a server claim call and otherwise with animated money. Init must run before Tick so
 * the first delay comes from the template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zaltanix.Core.Analytics;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.VIP.Calls;
using zaltanix.coreserver.calls;
using zaltanix.corebase.user;
using zaltanix.video;
using Newtonsoft.Json;
using Zenject;
using Sirenix.OdinInspector;
using DG.Tweening;
using UnityEngine;
using zaltanix;
using Zaltanix.IdleMarket.Pool;

namespace Zaltanix.IdleMarket.VIP
{
    public class VIPSystem
    {
        /// <summary>
        /// Requires the MoneyVans tutorial to be finished, no tracked VIP person, and the shared
        /// timer to have reached the delay.
        /// </summary>
        public bool CanSpawnVIPClient
        {
            get
            {
                if (!TutorialSystem.IsCompleted(ETutorial.MoneyVans))
                {
                    return false;
                }


                if (_persons.Count > 0)
                {
                    return false;
                }

                return ElapsedTimeSinceLastSpawn >= NextSpawnDelay;
            }
        }

        /// <summary>
        /// The same gate, but checked against tracked cars; Tick uses only this check.
        /// </summary>
        public bool CanSpawnVIPCar
        {
            get
            {
                if (!TutorialSystem.IsCompleted(ETutorial.MoneyVans))
                {
                    return false;
                }

                if (_cars.Count > 0)
                {
                    return false;
                }

                return ElapsedTimeSinceLastSpawn >= NextSpawnDelay;
            }
        }

        /// <summary>
        /// True only while both dictionaries are empty, and Tick advances the timer only in that
        /// case.
        /// </summary>
        public bool IsVIPZoneAvailable => _persons.Count < 1 && _cars.Count < 1;

        /// <summary>
        /// Advanced only in Tick and reset to zero only in CreatePerson; CreateCar leaves it alone.
        /// </summary>
        public float ElapsedTimeSinceLastSpawn { get; private set; }

        public int NewestVIPClientId { get; private set; }

        public int NewestVIPCarId { get; private set; }

        public float InitialSpawnDelay { get; private set; }
        
        /// <summary>
        /// Stays at 0 until Init runs, which would let the timer check pass at once; after that it
        /// is redrawn for each created person from that person's tier.
        /// </summary>
        public float NextSpawnDelay { get; private set; }

        [Inject]
        private PremiumResearchRuntimeModel _premiumResearchRuntimeModel;
        
        [Inject] 
        private PeopleSystem _peopleSystem;

        protected UISystem UiSystem { get; private set; }

        protected MarketSystem MarketSystem { get; private set; }

        [Inject] protected TutorialSystem TutorialSystem { get; private set; }
        protected MarketGameStaticModel StaticModel { get; private set; }

        protected CarVIPController.Factory CarFactory { get; private set; }
        protected CallFactory CallFactory { get; private set; }

        protected VideoAdSystem VideoSystem { get; private set; }

        protected IAssertionSystem Assert { get; private set; }

        [Inject(Id = "gameplay")]
        protected Pool.GameObjectPool _gameplayPool;
        
        /// <summary>
        /// Looked up again on every read, from the market's current evolution. If evolution is 3
        /// and VIP_3 is missing, the lookup tries VIP_3, VIP_2, VIP_1 and VIP_0 in turn, then the
        /// plain VIP entry.
        /// </summary>
        protected MoneyVanStaticModel VipTemplate
        {
            get
            {
                var templateName = "VIP_" + MarketSystem.GetModel().evolution;

                var vipTemplate = StaticModel.GetMoneyVan(templateName);

                if (vipTemplate == null)
                {
                    Debug.LogError("#VIP# No template found for " + templateName + ".Using the last defined one.");
                    for (var evolutionIndex = MarketSystem.GetModel().evolution; evolutionIndex >= 0 && vipTemplate == null; evolutionIndex--)
                    {
                        vipTemplate = StaticModel.GetMoneyVan("VIP_" + evolutionIndex);
                    }

                    if (vipTemplate == null)
                    {
                        Debug.LogError("#VIP# No previous template found. Trying to use the default one.");
                        // If even this entry is missing, the property logs the problem and returns
                        // null.
                        vipTemplate = StaticModel.GetMoneyVan("VIP");
                        if(vipTemplate == null)
                        {
                            Debug.LogError("#VIP# No template found for VIP car, not even the default one. WTF has happened?!");
                        }
                    }
                }

                return vipTemplate;
            }
        }

        [Inject]
        private IAnalyticsProvider _analytics;
        /// <summary>
        /// Keyed by person id; these entries and the car entries decide whether the VIP zone is
        /// free.
        /// </summary>
        private readonly Dictionary<int, PeopleVIPController> _persons;
        private readonly Dictionary<int, CarVIPController> _cars;

        public VIPSystem(
            UISystem uiSystem,
            MarketSystem marketSystem,
            zaltanix.corebase.IGameStaticModel staticModel,
            CarVIPController.Factory carFactory,
            CallFactory callFactory,
            VideoAdSystem videoSystem,
            IAssertionSystem assert)
        {
            UiSystem = uiSystem;
            MarketSystem = marketSystem;
            // The as cast leaves StaticModel null when the injected model is not a
            // MarketGameStaticModel.
            StaticModel = staticModel as MarketGameStaticModel;
            CarFactory = carFactory;
            CallFactory = callFactory;
            VideoSystem = videoSystem;
            Assert = assert;

            _persons = new Dictionary<int, PeopleVIPController>();
            _cars = new Dictionary<int, CarVIPController>();
        }

        public void Init()
        {
            InitialSpawnDelay = VipTemplate.initialSpawnDelay;
            NextSpawnDelay = InitialSpawnDelay;
        }
        
        public void Tick(float deltaTime)
        {
            if (IsVIPZoneAvailable)
            {
                // We only store the elapsed time when the spawn area is available because if not it could return
                //   an incorrect or even a negative time
                ElapsedTimeSinceLastSpawn += deltaTime;
             
                // The timer is not reset here; it keeps growing until CreatePerson resets it.
                if (CanSpawnVIPCar)
                {
                    MarketSystem.CreateVIPCarWithPeople(1);
                }
            }
        }

        public PeopleVIPController CreatePerson(int id)
        {
            // One tier draw feeds both the money multiplier and the next spawn delay, so a
            // person's reward range and the wait after it come from the same tier.
            var tier = SelectRandomRewardTier(VipTemplate);
            
            var personModel = new PeopleModel
            {
                id = id,
                isVIP = true,
                reward = SelectRandomReward(VipTemplate),
                rewardVIPMoneyMultiplier = CalculateRandomVIPMoneyMultiplierReward(VipTemplate, tier)
            };

            // For example, a multiplier of 20 with a production of 1,000 per second stores 20,000.
            personModel.accumulatedCash = personModel.rewardVIPMoneyMultiplier * MarketSystem.GetModel().TotalProductionPerSecond;

            var view = CreatePersonView();

            var controller = new PeopleVIPController(MarketSystem, personModel, view, _peopleSystem, this);
            controller.Initialize();
            // Resetting here restarts the spawn countdown from the moment the person is created.
            ElapsedTimeSinceLastSpawn = 0;
            
            NextSpawnDelay = CalculateRandomSpawnDelay(VipTemplate, tier);
            
            Debug.Log("#VIP# Creating VIP person " + id);

            // Dictionary.Add throws if the id is already tracked.
            _persons.Add(id, controller);

            if (personModel.reward == PeopleModel.RewardType.Gems)
            {
                // The reply can arrive after the person exists, so the reward fields may change
                // later.
                AskServerToCalculateGemsRewardAmount(gemsAmount =>
                {
                    // If the reward was already switched to money before the reply came, the
                    // server amount is thrown away.
                    var gemsCalculationFailed = personModel.reward == PeopleModel.RewardType.MoneyFromMissingGems;
                    var wasAbleToCalculateGemsReward = gemsAmount > 0;

                    if (gemsCalculationFailed)
                    {
                        Debug.LogError("#VIP# Server took too much time to calculate gems and money has been used instead. Ignoring gems from server.");
                        personModel.rewardVIPGems = 0;
                    }
                    else if (wasAbleToCalculateGemsReward)
                    {
                        personModel.rewardVIPGems = gemsAmount;
                    }
                    else
                    {
                        // A zero amount, which is also what a failed call reports, turns the
                        // reward into money, and ClaimClientReward then pays money.
                        personModel.reward = PeopleModel.RewardType.MoneyFromMissingGems;
                        personModel.rewardVIPGems = 0;
                    }
                });
            }
            
            NewestVIPClientId = id;

            return controller;
        }

        public void ForceParkVIPCars()
        {
            foreach(var car in _cars.Values)
            {
                car.ForcePark();
            }
        }

        public CarVIPController CreateCar(int id)
        {
            var model = new CarModel(id)
            {
                isVIP = true,
            };

            var view = CreateCarView();

            var controller = CarFactory.Create(model, view);

            Debug.Log("#VIP# Creating VIP car " + id);

            _cars.Add(model.id, controller);

            NewestVIPCarId = id;

            return controller;
        }

        /// <summary>
        /// Returns null, after logging, when the id is unknown.
        /// </summary>
        public PeopleVIPController FindPerson(int id)
        {
            if (!_persons.TryGetValue(id, out var person))
            {
                Debug.Log("#VIP# Unable to find VIP person with id " + id);
            }

            return person;
        }

        public CarVIPController FindCar(int id)
        {
            if (!_cars.TryGetValue(id, out var car))
            {
                Debug.Log("#VIP# Unable to find VIP car with id " + id);
            }

            return car;
        }

        /// <summary>
        /// Returns early without touching the dictionary if the person is unknown or has no view;
        /// otherwise it drops the entry and gives the view's GameObject back to the gameplay pool.
        /// </summary>
        public void RemovePerson(int id)
        {
            var person = FindPerson(id);

            if (person == null || person.view == null)
            {
                return;
            }

            Debug.Log("Removing VIP person " + id);

            _persons.Remove(id);
            _gameplayPool.unloadObject(person.view.gameObject);
        }

        public void RemoveCar(int id)
        {
            var car = FindCar(id);

            if (car == null)
            {
                return;
            }

            // Passengers are removed first, so their views go back to the pool along with the car
            // entry.
            if (car.Model != null && car.Model.peopleInside != null)
            {
                foreach (var person in car.Model.peopleInside)
                {
                    RemovePerson(person.GetId());
                } 
            }
            
            Debug.Log("Removing VIP car " + id);

            _cars.Remove(id);
        }

        public bool IsVIPPerson(int id)
        {
            return _persons.ContainsKey(id);
        }

        public bool IsVIPCar(int id)
        {
            return _cars.ContainsKey(id);
        }

        public void ExitMarket(int id)
        {
            var person = FindPerson(id);

            person.GoToExit();
        }

        public void LeaveParking(int carId)
        {
            var vipCar = FindCar(carId);
            // An unknown car id is ignored.
            vipCar?.ExitParking();
        }

        /// <summary>
        /// Boosts small amounts more: a production of 1,000 times a multiplier of 20 gives 20,000,
        /// which is under 50,000 and becomes 200,000; 60,000 is multiplied by 5 and becomes
        /// 300,000.
        /// </summary>
        public double CalculateMoneyReward(float multiplier)
        {
            var amount = MarketSystem.GetModel().TotalProductionPerSecond * multiplier;

            if (amount < 50000)
            {
                amount *= 10;
            }
            else if (amount < 100000)
            {
                amount *= 5;
            }
            else if (amount < 500000)
            {
                amount *= 3;
            }
            else
            {
                amount *= 2;
            }

            return amount;
        }
        
        public void ClaimCarReward(int carId)
        {
            var car = FindCar(carId);

            // The second assertion reads car.Model, but only runs when the first one passed,
            // because || short-circuits.
            if (Assert.IsNotEqual(car, null, "No VIP car found when claiming the VIP car rewards.") == false 
                || Assert.IsNotEqual(car.Model, null, "No VIP car model found when claiming the VIP car rewards.") == false)
            {
                return;
            }

            foreach (var person in car.Model.peopleInside)
            {
                // A passenger that is not a PeopleVIPController becomes null here and is skipped
                // by the assertion in ClaimClientReward.
                ClaimClientReward(person as PeopleVIPController);    
            }

            // Runs after every passenger has been paid, and only then is the car sent out of the
            // parking.
            car.RemovePeopleInside();
            car.ExitParking();
        }

        public void ClaimClientReward(PeopleVIPController personController)
        {
            if (Assert.IsNotEqual(personController, null, "No VIP person found when claiming the VIP car rewards") == false)
            {
                return;
            }

            // Gems are paid only when the reward type is Gems and an amount has arrived; a gems
            // reward still waiting on the server, at zero, pays money instead.
            if (personController.GetModel().reward == PeopleModel.RewardType.Gems)
            {
                if (personController.GetModel().rewardVIPGems > 0)
                {
                    ClaimGemsReward(personController);
                    return;
                }
            }

            ClaimMoneyReward(personController);
        }

        private void ClaimGemsReward(PeopleVIPController personController)
        {
            // Gems are granted only in the success callback, so a failed claim grants nothing.
            CallFactory.Create<CallVIPGemsClaim>().Call(onSuccess: a =>
                {
                    // The amount is read when the reply arrives, not when the claim starts.
                    var amount = personController.GetModel().rewardVIPGems;
                    MarketSystem.AddGems(amount);
                    SendGemsAddedAnalytic(amount);
                    UiSystem.Effects.ShowGemsExplosion();
                    UiSystem.Effects.AddGemsAnimated(amount, personController.view.VisualWorldPosition);
                },
                onFailure: _ =>
                {
                });
        }

        private void ClaimMoneyReward(PeopleVIPController personController)
        {
            var model = personController.GetModel();

            if (Assert.IsNotEqual(model, null,
                    "No VIP person found when claiming the VIP car money rewards") == false
                || Assert.IsNotEqual(UiSystem, null, "No UiSystem found when claiming the VIP car money rewards") ==
                false
                || Assert.IsNotEqual(UiSystem.Effects, null,
                    "No Effects found when claiming the VIP car money rewards") == false)
            {
                return;
            }

            // The payout comes from the multiplier through CalculateMoneyReward, not from the
            // stored accumulatedCash.
            var amount = CalculateMoneyReward(model.rewardVIPMoneyMultiplier);

            UiSystem.Effects.ShowMoneyExplosion();
            var view = personController.view;
            // Without a view, the money animation starts from the world origin.
            var viewPosition = Vector3.zero;
            if (view != null)
            {
                viewPosition = view.VisualWorldPosition;
            }

            UiSystem.Effects.AddMoneyAnimated(amount, viewPosition);
        }

        private static PeopleModel.RewardType SelectRandomReward(
            MoneyVanStaticModel vipTemplate)
        {
            var cashProbability = vipTemplate.cashProbability;
        
            // The integer Range is 0 to 99 inclusive, so cashProbability 30 gives money on 30 of
            // 100 rolls.
            var randomProbability = UnityEngine.Random.Range(0, 100);

            // A cashProbability of 0 never gives money, and 100 or more always does.
            if (randomProbability < cashProbability)
            {
                return PeopleModel.RewardType.Money;
            }

            return PeopleModel.RewardType.Gems;
        }

        private void AskServerToCalculateGemsRewardAmount(Action<int> onCalculated)
        {
            var call = CallFactory.Create<CallCalculateVIPGems>();
            
            call.Call(
                onSuccess: a =>
                {
                    onCalculated(call.prizeGems);
                },
                onFailure: a =>
                {
                    // A failure is reported as zero gems, which CreatePerson turns into the money
                    // fallback.
                    onCalculated(0);
                });
        }

        /// <summary>
        /// Picks a tier by cumulative weights; with weights [50, 30, 20], a roll of 65 passes 50
        /// but is below 80, so it gives tier 1.
        /// </summary>
        private static int SelectRandomRewardTier(MoneyVanStaticModel vipTemplate)
        {
            // The integer overload rolls a whole number from 0 to 99, which is then stored as a
            // float.
            float roll = UnityEngine.Random.Range(0, 100);

            float accumulated = 0;
            for (var index = 0; index < vipTemplate.probabilities.Length; index++)
            {
                accumulated += vipTemplate.probabilities[index];
                if (roll < accumulated)
                {
                    return index;
                }
            }

            // Used when the weights add up to no more than the roll; weights [50, 30] with a roll
            // of 90 give the last tier, 1.
            return vipTemplate.probabilities.Length - 1;
        }

        private float CalculateRandomVIPMoneyMultiplierReward(
            MoneyVanStaticModel vipTemplate, int tier)
        {

            var minimum = vipTemplate.minAmount[tier];
            var maximum = vipTemplate.maxAmount[tier];

            // The tier's random base is scaled by the premium research multiplier; a roll of 15
            // with a multiplier of 1.5 gives 22.5.
            return (UnityEngine.Random.Range(minimum, maximum) * _premiumResearchRuntimeModel.rewardVipMultiplier);
        }
        
        private static float CalculateRandomSpawnDelay(
            MoneyVanStaticModel vipTemplate, int tier)
        {

            var minimum = vipTemplate.minSpawnDelay[tier];
            var maximum = vipTemplate.maxSpawnDelay[tier];

            // The next wait is drawn from the same tier's delay range as the reward.
            return UnityEngine.Random.Range(minimum, maximum);
        }
        
        private PeopleVIPView CreatePersonView()
        {
            // The pool is keyed by the view type's name.
            return _gameplayPool.Provide<PeopleVIPView>(nameof(PeopleVIPView));
        }

        private CarVIPView CreateCarView()
        {
            return _gameplayPool.Provide<CarVIPView>(nameof(CarVIPView));
        }
        
        private void SendGemsAddedAnalytic(int gemsAmount)
        {
            // Records the claimed gems as a resource gain.
            var gemsEvent = new ResourceEvent(ResourceEvent.EType.Gain, "VIDEO", "VIP_CAR", gemsAmount, "gems");
            _analytics.SendEvent(gemsEvent);
        }
    }
}
