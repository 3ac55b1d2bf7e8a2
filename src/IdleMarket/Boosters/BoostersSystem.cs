using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;

namespace Zaltanix.IdleMarket.Boosters
{
    /// <summary>The boosters a video gives; their names, upper-cased, are their ids in the data.</summary>
    public enum BoosterType
    {
        Bus,
        Shops,
        Checkouts,
    }

    /// <summary>
    /// Video boosters: a reward is rolled from the data; the bus brings that many customers in one
    /// vehicle, the shops and checkouts boosters speed those zones up for the booster's min_value
    /// seconds. A dismissed booster is offered again after its offer delay.
    /// </summary>
    public class BoostersSystem
    {
        [Inject] private MarketSystem _marketSystem;
        [Inject] private MarketGameStaticModel _data;

        private readonly Dictionary<BoosterType, float> _nextOffer = new Dictionary<BoosterType, float>();

        public int CalculateRandomRewardAmount(BoosterType type)
        {
            BoosterStaticModel booster = Get(type);
            return Random.Range(booster.min_value, booster.max_value + 1);
        }

        public void WatchVideoForBooster(BoosterType type, int rewardAmount)
        {
            MarketModel market = _marketSystem.GetModel();
            switch (type)
            {
                case BoosterType.Bus:
                    _marketSystem.CreateNormalCarWithPeople(rewardAmount);
                    break;
                case BoosterType.Shops:
                    market.shopsBoostEnd = market.elapsedTime + Get(type).min_value;
                    break;
                case BoosterType.Checkouts:
                    market.checkoutsBoostEnd = market.elapsedTime + Get(type).min_value;
                    break;
            }
            _nextOffer[type] = market.elapsedTime + Get(type).offer_delay;
        }

        public void DismissBooster(BoosterType type)
        {
            _nextOffer[type] = _marketSystem.GetModel().elapsedTime + Get(type).offer_delay;
        }

        /// <summary>Whether the booster may be offered now: never offered yet, or its delay has passed.</summary>
        public bool IsOfferDue(BoosterType type)
        {
            return !_nextOffer.TryGetValue(type, out float at) || _marketSystem.GetModel().elapsedTime >= at;
        }

        private BoosterStaticModel Get(BoosterType type)
        {
            return _data.GetBooster(type.ToString().ToUpper());
        }
    }
}
