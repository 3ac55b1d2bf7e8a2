using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Parking;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Quests;

namespace Zaltanix.IdleMarket.Market
{
    /// <summary>
    /// The whole state of one market: money, evolution, the zones in build order, statistics and
    /// quests (saved), and what lives only while the game runs: controllers, people, queues.
    /// </summary>
    public class MarketModel
    {
        public Dictionary<string, GeneratorModel> zones = new Dictionary<string, GeneratorModel>();
        public Dictionary<string, double> statistics = new Dictionary<string, double>();
        public double money;
        public double moneyPending;
        public int evolution;
        public double evolutionMultiplier = 1;
        public bool readyToEvolve;
        public int shopsBuilded;
        public float elapsedTime;
        public int finishVideoPowerUpTimestamp;
        public int customersServed;
        public CurrentQuestModel currentQuest = new CurrentQuestModel();
        public CurrentQuestModel findQuest = new CurrentQuestModel();

        [JsonIgnore] public Dictionary<string, GeneratorControllerBase> generatorControllers = new Dictionary<string, GeneratorControllerBase>();
        [JsonIgnore] public Dictionary<int, PeopleModel> people = new Dictionary<int, PeopleModel>();
        [JsonIgnore] public List<int> queueCheckout = new List<int>();
        [JsonIgnore] public List<int> queueNextZone = new List<int>();
        [JsonIgnore] public int InParkingCounter;
        [JsonIgnore] public PremiumResearchRuntimeModel research = new PremiumResearchRuntimeModel();
        [JsonIgnore] public Func<int> clock = () => 0;
        [JsonIgnore] public double videoMultiplier = 1;
        [JsonIgnore] public double qualitySealMultiplier = 1;
        [JsonIgnore] public double boosterSpeed = 1;
        [JsonIgnore] public float shopsBoostEnd;
        [JsonIgnore] public float checkoutsBoostEnd;

        [JsonIgnore] public ParkingController parkingController =>
            generatorControllers.TryGetValue("PARKING", out GeneratorControllerBase parking) ? parking as ParkingController : null;

        [JsonIgnore] public GeneratorModel parkingModel => zones.TryGetValue("PARKING", out GeneratorModel parking) ? parking : null;

        [JsonIgnore] public bool IsVideoPowerUpActive => finishVideoPowerUpTimestamp > clock();

        /// <summary>The customers a minute the market can take in: what the parking brings, as far as the checkouts serve them.</summary>
        [JsonIgnore] public double CustomersPerMinute
        {
            get
            {
                double checkouts = zones.Values.Where(z => z.isCheckout).Sum(z => (double)z.ClientsPerMinute);
                return Math.Min(parkingModel?.ClientsPerMinute ?? 0, checkouts);
            }
        }

        [JsonIgnore] public double TotalProductionPerMinute => zones.Values.Where(z => z.isShop && z.IsBuilt).Sum(z => z.TotalProductionPerMinute);

        [JsonIgnore] public double TotalProductionPerSecond => TotalProductionPerMinute / 60;

        /// <summary>A new market at the given evolution, from the data: its zones as the data starts them.</summary>
        public static MarketModel Create(MarketGameStaticModel data, int evolution)
        {
            var model = new MarketModel { evolution = evolution, money = data.new_market.money };
            foreach (KeyValuePair<string, GeneratorModel> zone in data.zones)
            {
                GeneratorModel copy = JsonConvert.DeserializeObject<GeneratorModel>(JsonConvert.SerializeObject(zone.Value));
                copy.id = zone.Key;
                data.new_market.built.TryGetValue(zone.Key, out copy.level);
                model.zones.Add(zone.Key, copy);
            }
            model.shopsBuilded = model.zones.Values.Count(z => z.isShop && z.IsBuilt);
            return model;
        }

        /// <summary>Joins the zones to this market and the figures that scale them; run after creating or loading.</summary>
        public void Link(MarketGameStaticModel data, PremiumResearchRuntimeModel research, Func<int> clock)
        {
            this.research = research;
            this.clock = clock;
            videoMultiplier = data.video_multiplier;
            qualitySealMultiplier = data.quality_seal_multiplier;
            boosterSpeed = data.booster_speed;
            foreach (GeneratorModel zone in zones.Values)
            {
                zone.market = this;
            }
        }

        /// <summary>The selling point before this shop in build order; null for the first one.</summary>
        public GeneratorModel FindPreviousSellingPoint(GeneratorModel shop)
        {
            GeneratorModel previous = null;
            foreach (GeneratorModel zone in zones.Values)
            {
                if (zone == shop)
                {
                    return previous;
                }
                if (zone.isShop)
                {
                    previous = zone;
                }
            }
            return null;
        }

        /// <summary>How much faster a zone works while a booster runs on its kind.</summary>
        public double BoostSpeedFor(GeneratorModel zone)
        {
            float boostEnd = zone.isShop ? shopsBoostEnd : zone.isCheckout ? checkoutsBoostEnd : 0;
            return elapsedTime < boostEnd ? boosterSpeed : 1;
        }
    }
}
