/*
 * Initializes the injected analytics provider as soon as Zenject injects this component.
 */
using Zaltanix.Core.Analytics;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Utils
{
    public class InitializeAnalytics : MonoBehaviour
    {
        [Inject]
        private void OnInject(IAnalyticsProvider analyticsProvider) =>
            analyticsProvider.Initialize();
    }
}
