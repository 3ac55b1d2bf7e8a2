/*
 * Server call that sends the session with its command; VIPSystem reads prizeGems from it after a
 * successful call to get a VIP gems reward amount.
 */
using Zaltanix.App.Tutorial;
using zaltanix.corebase.event_system.listeners;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using Newtonsoft.Json;
using Zenject;

namespace Zaltanix.IdleMarket.VIP.Calls
{
    public class CallCalculateVIPGems : CallBase
    {
        [Inject] public CoreServerSettings serverSettings;

        public int prizeGems;

        /// <summary>
        /// Zenject fills injected fields before it runs inject methods, so serverSettings is set
        /// here.
        /// </summary>
        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/User/DroneKill";
        }

        public class Factory : CallCreator<CallCalculateVIPGems>
        {
        }
    }
}
