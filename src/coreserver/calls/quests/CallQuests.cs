using Zenject;
using Zaltanix.IdleMarket.Model;

namespace zaltanix.coreserver.calls.quests
{
    /// <summary>A call about one quest of a group; on the server's OK it updates the quest in the player's data.</summary>
    public abstract class CallQuest : CallBase
    {
        [Inject] private CoreServerSettings _serverSettings;
        [Inject(Id = "localplayer")] protected MarketGameDynamicModel Player;

        public string QuestGroup;
        public string QuestId;

        protected abstract string Command { get; }

        protected override void BeforeSend()
        {
            command = Command;
            AddParameter("session", _serverSettings.session);
            AddParameter("group", QuestGroup);
            AddParameter("quest", QuestId);
        }
    }

    /// <summary>Claims a quest; on the server's OK it is claimed in the player's data.</summary>
    public class CallQuestsClaim : CallQuest
    {
        protected override string Command => "/Quests/Claim";

        protected override void OnSuccess()
        {
            Player.quests[QuestId].claimed = true;
        }
    }

    /// <summary>Drops a quest; on the server's OK it is closed in the player's data, so it is skipped.</summary>
    public class CallQuestsDelete : CallQuest
    {
        protected override string Command => "/Quests/Delete";

        protected override void OnSuccess()
        {
            Player.quests[QuestId].completed = true;
        }
    }
}
