using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Market;

namespace Zaltanix.IdleMarket.PathFinding
{
    /// <summary>
    /// Paths through the market: every walk goes through the market's hub, its waiting area, whose
    /// place Manage takes again from the view after each visual change.
    /// </summary>
    public class PathFindingSystem
    {
        [Inject] private MarketSystem _market;
        private Vector3? _hub;

        public void Manage()
        {
            _hub = _market.View.GetWaitingAreaCenter();
        }

        public float GetDistance(Vector3 from, Vector3 to)
        {
            if (_hub == null)
            {
                Manage();
            }
            return (from - _hub.Value).magnitude + (to - _hub.Value).magnitude;
        }
    }
}
