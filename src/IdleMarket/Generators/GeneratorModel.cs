using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.PremiumResearch;

namespace Zaltanix.IdleMarket.Generators
{
    /// <summary>
    /// One zone of the market (a shop, a checkout or the parking): its figures from the data and
    /// the player's levels. Built at level 1 and up. Prices grow by their growth factor at each
    /// level; a shop's employees each make one unit every TimeToProduce seconds worth
    /// GetCurrentProduction; a checkout serves a customer every TimeToProduce seconds; the
    /// parking brings ClientsPerMinute customers in TotalEmployees slots.
    /// </summary>
    [JsonObject(MemberSerialization.Fields)]
    public class GeneratorModel
    {
        public string id;
        public bool isShop;
        public bool isCheckout;
        public string controller;
        public int bitId;
        public double base_price;
        public double price_growth = 1;
        public double base_value;
        public double value_growth;
        public double time_to_produce = 1;
        public int base_employees = 1;
        public int max_employees = 1;
        public double employee_price;
        public double employee_growth = 1;
        public int max_research_level;
        public double research_price;
        public double research_growth = 1;
        public double research_speed_bonus;
        public int[] product_levels = { 1 };
        public string name_key;
        public string[] product_keys = new string[0];
        public string[] product_icons = new string[0];

        public int level;
        public int employeesBought;
        public int researchLevel;

        [JsonIgnore] public List<EmployeeModel> shopEmployees = new List<EmployeeModel>();
        [JsonIgnore] public List<int> queueCheckout = new List<int>();
        [JsonIgnore] public MarketModel market;

        /// <summary>Read through this constructor, so the fields keep their defaults where the data is silent.</summary>
        [JsonConstructor]
        public GeneratorModel()
        {
        }

        private PremiumResearchRuntimeModel Research => market?.research ?? new PremiumResearchRuntimeModel();

        public bool IsBuilt => level >= 1;

        public double BuildCost => GetLevelUpPriceForLevel(0);

        public int TotalEmployees => base_employees + employeesBought;

        public int MaxResearchLevel => max_research_level;

        public double NextLevelResearchCost => research_price * Math.Pow(research_growth, researchLevel) * Research.salaryReduction;

        public string NameKey => name_key;

        public string ProductNameKey => Pick(product_keys);

        public string ProductIconName => Pick(product_icons);

        /// <summary>Seconds per unit (a shop) or per customer (a checkout).</summary>
        public double TimeToProduce
        {
            get
            {
                double time = time_to_produce / (1 + research_speed_bonus * researchLevel);
                if (isCheckout)
                {
                    time /= Research.cashierSpeedMultiplier * (1 + value_growth * Math.Max(0, level - 1));
                }
                else if (isShop)
                {
                    time *= Research.GetSpeedMultiplier(id);
                }
                return time / (market?.BoostSpeedFor(this) ?? 1);
            }
        }

        /// <summary>Customers a minute: a shop's employees' pace within the market's flow, a checkout's pace, the parking's arrivals.</summary>
        public float ClientsPerMinute
        {
            get
            {
                if (!IsBuilt)
                {
                    return 0;
                }
                if (isShop)
                {
                    return (float)Math.Min(TotalEmployees * 60 / TimeToProduce, market?.CustomersPerMinute ?? double.MaxValue);
                }
                if (isCheckout)
                {
                    return (float)(60 / TimeToProduce);
                }
                return (float)(60 / time_to_produce * (1 + value_growth * (level - 1)));
            }
        }

        public double TotalProductionPerMinute => isShop ? ClientsPerMinute * GetCurrentProduction() : ClientsPerMinute;

        public double GetLevelUpPriceForLevel(int level)
        {
            double multiplier = isCheckout ? Research.cashierCostMultiplier : Research.GetCostMultiplier(id);
            return base_price * Math.Pow(price_growth, level) * multiplier;
        }

        public double GetCostNextEmployee()
        {
            double multiplier = isCheckout ? Research.cashierCostMultiplier : Research.GetCostMultiplier(id);
            return employee_price * Math.Pow(employee_growth, employeesBought) * multiplier;
        }

        /// <summary>The product index shown for a level: the last product whose level is reached.</summary>
        public int FindIndexForLevel(int level)
        {
            int index = 0;
            for (int i = 0; i < product_levels.Length; i++)
            {
                if (level >= product_levels[i])
                {
                    index = i;
                }
            }
            return index;
        }

        public double GetCurrentProduction()
        {
            return isShop && market != null && market.IsVideoPowerUpActive ? GetCurrentProductionWithVideo() : GetCurrentProductionWithNoVideo();
        }

        public double GetCurrentProductionWithVideo()
        {
            return GetCurrentProductionWithNoVideo() * (market?.videoMultiplier ?? 1);
        }

        /// <summary>
        /// A shop's unit's worth: the level's value, the evolution's and the researches'
        /// multipliers, the quality seal. A checkout's or the parking's production is the
        /// customers it takes a minute.
        /// </summary>
        public double GetCurrentProductionWithNoVideo()
        {
            if (!isShop)
            {
                return ClientsPerMinute;
            }
            double value = base_value * (1 + value_growth * Math.Max(0, level - 1));
            if (market == null)
            {
                return value;
            }
            value *= market.evolutionMultiplier * Research.evolutionMultiplier;
            return Research.qualitySeal ? value * market.qualitySealMultiplier : value;
        }

        /// <summary>The employees list follows TotalEmployees; new employees start searching.</summary>
        public void RefreshEmployees()
        {
            while (shopEmployees.Count < TotalEmployees)
            {
                var employee = new EmployeeModel(shopEmployees.Count);
                employee.StartSearching();
                shopEmployees.Add(employee);
            }
        }

        private string Pick(string[] values)
        {
            return values.Length == 0 ? null : values[Math.Min(FindIndexForLevel(level), values.Length - 1)];
        }
    }
}
