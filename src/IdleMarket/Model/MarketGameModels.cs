/*
 * Data shapes for the market's static data, the player's saved data and premium research. The
 * lookups go through Find, which gives null for a null or unknown id instead of throwing.
 * GetMarketEvolutionFor, by contrast, indexes the list directly and throws when out of range.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.PremiumResearch;
using zaltanix.corebase;

namespace Zaltanix.IdleMarket.Model
{
    /// <summary>The market's static data, read from the game's data file with the rest of it.</summary>
    public class MarketGameStaticModel : Zaltanix.Game.GameStaticModel
    {
        /// <summary>
        /// Templates only: MarketModel.Create deep-copies each through JSON, so markets never
        /// change these objects.
        /// </summary>
        public Dictionary<string, GeneratorModel> zones = new Dictionary<string, GeneratorModel>();
        public List<MarketEvolutionModel> evolutions = new List<MarketEvolutionModel>();
        public Dictionary<string, PremiumResearchStaticModel> researches = new Dictionary<string, PremiumResearchStaticModel>();
        public Dictionary<string, MoneyVanStaticModel> money_vans = new Dictionary<string, MoneyVanStaticModel>();
        public Dictionary<string, BoosterStaticModel> boosters = new Dictionary<string, BoosterStaticModel>();
        public NewMarketModel new_market = new NewMarketModel();
        /// <summary>
        /// Field initialisers are the values kept when nothing overwrites them.
        /// </summary>
        public string premium_resource = "gems";
        public double video_multiplier = 2;
        public int video_power_up_time = 300;
        public double quality_seal_multiplier = 1;
        public double booster_speed = 2;
        public float people_speed = 1;
        public float car_drive_time = 1;
        public int checkout_queue_size = 3;

        public int EvolutionCounts => evolutions.Count;

        public MarketEvolutionModel GetMarketEvolutionFor(int evolution)
        {
            // Throws ArgumentOutOfRangeException for evolution below 0 or at or above
            // EvolutionCounts.
            return evolutions[evolution];
        }

        public MoneyVanStaticModel GetMoneyVan(string id)
        {
            return Find(money_vans, id);
        }

        public PremiumResearchStaticModel GetResearch(string templateId)
        {
            return Find(researches, templateId);
        }

        public string GetPremiumResourceId()
        {
            return premium_resource;
        }

        public InAppStaticModel GetInApp(string id)
        {
            // Reads the inherited inapps table.
            return Find(inapps, id);
        }

        public BoosterStaticModel GetBooster(string id)
        {
            return Find(boosters, id);
        }

        private static T Find<T>(Dictionary<string, T> table, string id) where T : class
        {
            // The null check comes first because Dictionary.TryGetValue throws
            // ArgumentNullException on a null key.
            return id != null && table.TryGetValue(id, out T found) ? found : null;
        }
    }

    /// <summary>How a new market starts: its money and the zones built, with their levels.</summary>
    public class NewMarketModel
    {
        public double money;
        /// <summary>
        /// Zone id to starting level. MarketModel.Create writes the level through TryGetValue, so a
        /// zone missing here gets level 0 whatever its template held.
        /// </summary>
        public Dictionary<string, int> built = new Dictionary<string, int>();
    }

    public class BoosterStaticModel
    {
        /// <summary>Seconds a zone booster lasts; the least customers a bus brings.</summary>
        public int min_value;
        public int max_value;
        public float offer_delay;
    }

    /// <summary>The local player's data: owned premium researches and quests.</summary>
    public class MarketGameDynamicModel : Zaltanix.Game.GameDynamicModel
    {
        public Dictionary<string, PremiumResearchDynamicModel> premiumResearches = new Dictionary<string, PremiumResearchDynamicModel>();
        public Dictionary<string, QuestDynamicModel> quests = new Dictionary<string, QuestDynamicModel>();
        public Dictionary<string, QuestGroupDynamicModel> questGroups = new Dictionary<string, QuestGroupDynamicModel>();

        /// <summary>Null when the player does not own the research.</summary>
        public PremiumResearchDynamicModel GetPremiumResearch(string id)
        {
            // Unlike Find, a null id reaches TryGetValue and throws.
            return premiumResearches.TryGetValue(id, out PremiumResearchDynamicModel research) ? research : null;
        }

        public QuestGroupDynamicModel GetQuestGroup(string groupId)
        {
            // A missing group yields a fresh object that is not stored, so changes to it never
            // reach questGroups.
            return questGroups.TryGetValue(groupId, out QuestGroupDynamicModel group) ? group : new QuestGroupDynamicModel();
        }

        public IEnumerable<KeyValuePair<string, QuestDynamicModel>> GetQuests()
        {
            // Returns the dictionary itself, not a copy.
            return quests;
        }

        /// <summary>A new player's quests: each group of the data with its quests not started.</summary>
        public void StartQuests(MarketGameStaticModel data)
        {
            // Indexer assignment replaces existing entries, so a second run resets quests to not
            // started instead of throwing.
            foreach (KeyValuePair<string, QuestGroupStaticModel> group in data.quest_groups)
            {
                var dynamicGroup = new QuestGroupDynamicModel();
                foreach (string questId in group.Value.quests)
                {
                    dynamicGroup.quests.Add(questId);
                    quests[questId] = new QuestDynamicModel { template_id = questId };
                }
                questGroups[group.Key] = dynamicGroup;
            }
        }
    }

    public class PremiumResearchDynamicModel
    {
        public string templateId;
        public int level;
    }
}

namespace Zaltanix.IdleMarket.PremiumResearch
{
    public class PremiumResearchStaticModel
    {
        public enum eResearchType
        {
            FAMILY_MULT,
            CLIENTS_SPEED,
            SHOP_SPEED_MULT,
            CASHIER_SPEED_MULT,
            SALARY_COST_MULT,
            CASHIER_COST_MULT,
            EVOLUTION_MULT,
            MAX_VIDEO_POWER_UP,
            SHOP_COST_MULT,
            VIP_REWARD_BONUS_MULT,
            GENERAL_MANAGER,
            QUALITY_SEAL,
            MONEY_VAN_MULT,
        }

        public string id;
        public eResearchType type;
        /// <summary>
        /// "none" marks a research not tied to a shop.
        /// </summary>
        public string shop = "none";
        public int max_level;
        public float bonus_per_level;
        /// <summary>
        /// Starts as an empty array rather than null, so data without prices still gives a zero
        /// length.
        /// </summary>
        public double[][] prices = new double[0][];
        public string in_app;
        public string icon;
    }
}

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
    /// <summary>Writes one research's level into its value of the shared runtime model.</summary>
    public abstract class ApplicatorBase
    {
        /// <summary>
        /// Field injection: applicators must be created through the container to get the model. The
        /// installer binds it AsSingle, so every applicator writes into the same instance.
        /// </summary>
        [Zenject.Inject]
        protected PremiumResearchRuntimeModel _model;

        public abstract void Apply(Zaltanix.IdleMarket.Model.PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel);
    }
}
