using Zenject;
using Zaltanix.IdleMarket.Model;

namespace zaltanix.coreserver.calls.quests
{
    /// <summary>Claims a quest; on the server's OK it is claimed in the player's data.</summary>
    public class CallQuestsClaim : CallBase
    {
        [Inject] private CoreServerSettings _serverSettings;
        [Inject(Id = "localplayer")] private MarketGameDynamicModel _player;

        public string QuestGroup;
        public string QuestId;

        protected override void BeforeSend()
        {
            command = "/Quests/Claim";
            AddParameter("session", _serverSettings.session);
            AddParameter("group", QuestGroup);
            AddParameter("quest", QuestId);
        }

        protected override void OnSuccess()
        {
            _player.quests[QuestId].claimed = true;
        }
    }

    /// <summary>Drops a quest; on the server's OK it is closed in the player's data, so it is skipped.</summary>
    public class CallQuestsDelete : CallBase
    {
        [Inject] private CoreServerSettings _serverSettings;
        [Inject(Id = "localplayer")] private MarketGameDynamicModel _player;

        public string QuestGroup;
        public string QuestId;

        protected override void BeforeSend()
        {
            command = "/Quests/Delete";
            AddParameter("session", _serverSettings.session);
            AddParameter("group", QuestGroup);
            AddParameter("quest", QuestId);
        }

        protected override void OnSuccess()
        {
            _player.quests[QuestId].completed = true;
        }
    }
}
