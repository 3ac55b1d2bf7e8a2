/*
 * Asks the server to raise one premium research by a level, sending the session, the research's
 * template id, a time and a gem cost taken from the public fields. Those fields must therefore be
 * set before the call is sent. Only after the server accepts does the player's local data change:
 * the research gains a level and the gems are spent.
 */
using Zenject;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;

namespace Zaltanix.IdleMarket.Calls
{
    /// <summary>Raises a premium research by one level, paid in gems; on the server's OK the local data follows.</summary>
    public class CallLevelUpPremium : CallBase
    {
        [Inject] private CoreServerSettings _serverSettings;
        [Inject(Id = "localplayer")] private MarketGameDynamicModel _player;
        [Inject] private MarketSystem _marketSystem;

        public string templateId;
        public int time;
        public int gems;

        protected override void BeforeSend()
        {
            command = "/User/LevelUpPremium";
            AddParameter("session", _serverSettings.session);
            AddParameter("templateId", templateId);
            AddParameter("time", time);
            AddParameter("gems", gems);
        }

        protected override void OnSuccess()
        {
            PremiumResearchDynamicModel research = _player.GetPremiumResearch(templateId);
            // If the player has never levelled this research, a new entry is created with only its
            // templateId set and stored under that id. The increment below then applies to the new
            // entry.
            if (research == null)
            {
                research = new PremiumResearchDynamicModel { templateId = templateId };
                _player.premiumResearches[templateId] = research;
            }
            research.level++;
            _marketSystem.SpendGems(gems);
        }
    }
}
