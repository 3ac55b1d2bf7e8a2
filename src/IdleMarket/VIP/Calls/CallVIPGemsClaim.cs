/*
 * Server call that sends the session with its command; VIPSystem makes this call to claim a VIP
 * gems reward and grants the gems only when it succeeds.
 */
using Zaltanix.App.Tutorial;
using zaltanix.corebase.event_system.listeners;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using Newtonsoft.Json;
using Zenject;

namespace Zaltanix.IdleMarket.VIP.Calls
{
    public class CallVIPGemsClaim : CallBase
    {
        [Inject] public CoreServerSettings serverSettings;

        [Inject(Id = "localplayer")]
        public UserModel player;

        /// <summary>
        /// The injected fields are filled before this inject method runs.
        /// </summary>
        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/User/DroneClaim";
        }

        public class Factory : CallCreator<CallVIPGemsClaim>
        {
        }
    }
}
