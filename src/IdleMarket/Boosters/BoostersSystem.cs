using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.UI;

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
    /// vehicle, the shops and checkouts boosters speed those zones up for that many seconds. Each
    /// booster is offered after its offer delay, one offer at a time; watched or dismissed, it is
    /// offered again after the delay, and an offer whose popup another path hid is made again.
    /// </summary>
    public class BoostersSystem
    {
        [Inject] private MarketSystem _marketSystem;
        [Inject] private MarketGameStaticModel _data;
        [Inject] private UISystem _ui;

        private readonly Dictionary<BoosterType, float> _nextOffer = new Dictionary<BoosterType, float>();
        private bool _offering;

        public void Tick()
        {
            if (_offering && !_ui.boosterPopup.IsShown)
            {
                _offering = false;
            }
            foreach (BoosterType type in Enum.GetValues(typeof(BoosterType)))
            {
                if (!_nextOffer.ContainsKey(type))
                {
                    Reschedule(type);
                }
                else if (!_offering && IsOfferDue(type))
                {
                    _offering = true;
                    _ui.Popups.ShowBoosterPopup(type);
                }
            }
        }

        public int CalculateRandomRewardAmount(BoosterType type)
        {
            BoosterStaticModel booster = Get(type);
            return UnityEngine.Random.Range(booster.min_value, booster.max_value + 1);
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
                    market.shopsBoostEnd = market.elapsedTime + rewardAmount;
                    break;
                case BoosterType.Checkouts:
                    market.checkoutsBoostEnd = market.elapsedTime + rewardAmount;
                    break;
            }
            Reschedule(type);
        }

        public void DismissBooster(BoosterType type)
        {
            Reschedule(type);
        }

        public bool IsOfferDue(BoosterType type)
        {
            return _nextOffer.TryGetValue(type, out float at) && _marketSystem.GetModel().elapsedTime >= at;
        }

        private void Reschedule(BoosterType type)
        {
            _offering = false;
            _nextOffer[type] = _marketSystem.GetModel().elapsedTime + Get(type).offer_delay;
        }

        private BoosterStaticModel Get(BoosterType type)
        {
            return _data.GetBooster(type.ToString().ToUpper());
        }
    }
}
