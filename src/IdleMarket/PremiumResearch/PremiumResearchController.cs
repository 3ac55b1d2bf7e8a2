/*
 * Turns the player's saved premium research levels into runtime bonus values. Initialize builds
 * one applicator per research type and has the DI container fill their injected fields.
 * RefreshResearch then finds a saved research, loads its static template, picks the applicator by
 * the template's type and lets it write the bonus. Applicators compute from the level each time
 * and overwrite their field, so refreshing the same research again gives the same values.
 * PremiumResearchRuntimeModel holds those values with neutral defaults and per-shop lookups that
 * fall back to 1.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Model.Utils;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.MarketArea.Upgrades.Model;
using Zaltanix.IdleMarket.PremiumResearch.Applicators;
using Zaltanix.IdleMarket.Videos.Model;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.PremiumResearch
{
    public class PremiumResearchController
    {
        /// <summary>
        /// Player data bound under the "localplayer" id; its premiumResearches dictionary holds the
        /// saved research entries whose level and templateId drive the applicators.
        /// </summary>
        [Inject(Id = "localplayer")] private MarketGameDynamicModel _gameDynamicModel;
        [Inject] private MarketGameStaticModel _gameStaticModel;
        [Inject] private DiContainer _container;
        /// <summary>
        /// Null until Initialize runs, and RefreshResearch reads it once a template is found, so
        /// Initialize must be called before any refresh.
        /// </summary>
        private Dictionary<PremiumResearchStaticModel.eResearchType, ApplicatorBase> _researchApplicators;

        public void Initialize()
        {
            // A collection initializer throws on a duplicate key, so each research type can appear
            // here only once; any type left out ends in the "Applicator not found" log.
            _researchApplicators = new Dictionary<PremiumResearchStaticModel.eResearchType, ApplicatorBase>()
            {
                {
                    PremiumResearchStaticModel.eResearchType.FAMILY_MULT,
                    new ApplicatorFamilyMult()
                },
                {
                    PremiumResearchStaticModel.eResearchType.CLIENTS_SPEED,
                    new ApplicatorClientsSpeed()
                },
                {
                    PremiumResearchStaticModel.eResearchType.SHOP_SPEED_MULT,
                    new ApplicatorShopSpeed()
                },
                {
                    PremiumResearchStaticModel.eResearchType.CASHIER_SPEED_MULT,
                    new ApplicatorCashierSpeed()
                },
                {
                    PremiumResearchStaticModel.eResearchType.SALARY_COST_MULT,
                    new ApplicatorSalaryCost()
                },
                {
                    PremiumResearchStaticModel.eResearchType.CASHIER_COST_MULT,
                    new ApplicatorCashierCost()
                },
                {
                    PremiumResearchStaticModel.eResearchType.EVOLUTION_MULT,
                    new ApplicatorEvolutionMult()
                },
                {
                    PremiumResearchStaticModel.eResearchType.MAX_VIDEO_POWER_UP,
                    new ApplicatorVideoPowerUp()
                },
                {
                    PremiumResearchStaticModel.eResearchType.SHOP_COST_MULT,
                    new ApplicatorShopCost()
                },
                {
                    PremiumResearchStaticModel.eResearchType.VIP_REWARD_BONUS_MULT,
                    new ApplicatorRewardVIP()
                },
                {
                    PremiumResearchStaticModel.eResearchType.GENERAL_MANAGER,
                    new ApplicatorGeneralManager()
                },
                {
                    PremiumResearchStaticModel.eResearchType.QUALITY_SEAL,
                    new ApplicatorQualitySeal()
                },
                {
                    PremiumResearchStaticModel.eResearchType.MONEY_VAN_MULT,
                    new ApplicatorMoneyVanMult()
                }
            };

            // The applicators are created with new, so the container does not know them; injecting
            // here fills the fields they use, such as the MarketSystem and the message bus.
            foreach (var val in _researchApplicators.Values)
            {
                _container.Inject(val);
            }
        }

        public void RefreshAll()
        {
            // Passes each entry's templateId, which RefreshResearch treats as a key of
            // premiumResearches, so an entry stored under a different key is reported as not
            // found.
            foreach (var research in _gameDynamicModel.premiumResearches.Values)
            {
                RefreshResearch(research.templateId);
            }
        }

        /// <summary>
        /// Each failure path only logs an error and leaves the bonus values already written
        /// unchanged.
        /// </summary>
        public void RefreshResearch(string dynamicId)
        {
            if (_gameDynamicModel.premiumResearches.ContainsKey(dynamicId))
            {
                var dyna = _gameDynamicModel.premiumResearches[dynamicId];
                // The static template is looked up by the saved entry's templateId, not by
                // dynamicId.
                var stat = _gameStaticModel.GetResearch(dyna.templateId);
                if (stat != null && _researchApplicators.TryGetValue(stat.type, out var applicator))
                {
                    applicator.Apply(dyna, stat);
                }
                else if (stat == null)
                {
                    Debug.LogError($"Research static is null for ID {dynamicId}");
                }
                else
                    Debug.LogError(
                        $"Applicator not found for dynamic research {dynamicId} with type {stat.type.ToString()}");
            }
            else
            {
                Debug.LogError($"Research with id {dynamicId} not found in dynamic data");
            }
        }
    }

    /// <summary>
    /// Bonus values written by the applicators; the initial values of 1 for multipliers and of 0 or
    /// false for the rest hold until a research is applied.
    /// </summary>
    public class PremiumResearchRuntimeModel
    {
        public float probabilityTwoPeopleInside = 0f;
        public float peopleSpeedMultiplier = 1f;
        public double cashierSpeedMultiplier = 1f;
        public float cashierCostMultiplier = 1f;
        public float salaryReduction = 1f;
        public float evolutionMultiplier = 1f;
        /// <summary>
        /// Keyed by the shop id taken from the research template, and read through
        /// GetCostMultiplier and GetSpeedMultiplier.
        /// </summary>
        internal Dictionary<string, double> shopCostMultiplier = new Dictionary<string, double>();
        internal Dictionary<string, double> shopSpeedMultiplier = new Dictionary<string, double>();
        public float rewardVipMultiplier = 1f;
        public float moneyVanMultiplier = 1f;

        /// <summary>
        /// A shop with no entry gets the neutral 1, so shops never touched by a research need no
        /// entry.
        /// </summary>
        public double GetCostMultiplier(string shop)
        {
            if (shopCostMultiplier.TryGetValue(shop, out var result))
                return result;

            return 1;
        }

        public double GetSpeedMultiplier(string shop)
        {
            if (shopSpeedMultiplier.TryGetValue(shop, out var result))
                return result;

            return 1;
        }

        public int maxVideoPowerUp = 0;
        public bool generalManagerAvailable = false;
        public bool qualitySeal = false;
    }
}
