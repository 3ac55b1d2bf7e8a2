using System.Collections.Generic;
using Zenject;

namespace Zaltanix.Core.Game.Base.Warehouses
{
    /// <summary>An id → model store; Find gives null for an unknown id.</summary>
    public interface IWarehouse<T> : IEnumerable<T>
    {
        T Find(string id);

        void Register(string id, T model);
    }
}

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    public class QuestStaticModel
    {
        public string id;
        public string description;
        public string icon;
        public Quest.EContext[] goal_context;
        public string[] goal_parameter;
        public double[] goal_target;
        public string[] reward_resource;
        public double[] reward_amount;
    }

    public class QuestDynamicModel
    {
        public string template_id;
        public bool completed;
        public bool claimed;
        public float[] progress = new float[1];
        public string[] visual_progress = { "" };
    }

    public class QuestGroupStaticModel
    {
        public string id;
        public string[] quests;
    }

    public class QuestGroupDynamicModel
    {
        public List<string> quests = new List<string>();
    }

    /// <summary>
    /// A quest of the player: its template (goals and rewards by index) and its saved state. Its id
    /// is its template's.
    /// </summary>
    public class Quest
    {
        public enum EContext
        {
            ConstraintTotal,
            ConstraintGain,
        }

        public Quest(QuestStaticModel template, QuestDynamicModel data)
        {
            Template = template;
            Data = data;
        }

        public QuestStaticModel Template { get; }

        public QuestDynamicModel Data { get; }

        public string Id => Data.template_id;

        public bool IsClaimed => Data.claimed;

        public bool IsCompleted => Data.completed;

        public IList<EContext> GoalContext => Template.goal_context;

        public string GetParameter(int index = 0) => Template.goal_parameter[index];

        public double GetTargetValueDouble(int index = 0) => Template.goal_target[index];

        public int GetTargetValueCount() => Template.goal_target.Length;

        public string GetResourceRewardId(int index = 0) => Template.reward_resource[index];

        public double GetResourceRewardAmount(int index = 0) => Template.reward_amount[index];

        public string GetQuestIconStr() => Template.icon;

        public string GetVisualProgress() => Data.visual_progress[0];

        public float GetProgress() => Data.progress[0];
    }
}

namespace Zaltanix.Core.Game.Base.Model.Seasons
{
    public interface ISeasonReward
    {
        string Id { get; }
    }

    /// <summary>A ranking season; it owns the rewards whose id holds its prize prefix.</summary>
    public interface ISeason
    {
        string PrizesPrefix { get; }

        bool HasReward(ISeasonReward reward);

        void AddReward(ISeasonReward reward);
    }
}

namespace Zaltanix.Core.Game.Base.Model.Progress
{
    public class Progress
    {
    }

    public class ProgressDynamicModel
    {
    }
}

namespace Zaltanix.Core.Game.Base.Model.Inbox
{
    public class InBoxModel
    {
    }
}

namespace Zaltanix.Core.Game.Base.Model.IncrementalSales
{
    public class IncrementalSaleDynamicModel
    {
    }
}

namespace Zaltanix.Core.Game.Base.Model.Sales
{
    public class SaleDynamicModel
    {
    }
}

namespace Zaltanix.Core.Game.Base.Model.Statistics
{
    public class StatisticsDynamicModel
    {
    }
}

namespace Zaltanix.Core.Game.Arenas
{
    public class ArenaStaticModel
    {
    }
}

namespace Zaltanix.Frameworks.Statistics
{
    public class Statistic
    {
    }
}

namespace Zaltanix.Core.Game.Base.Systems
{
    /// <summary>The player's inbox, built at start.</summary>
    public class CoreInBoxSystem
    {
    }
}

namespace Zaltanix.Core.Game.Base.Events
{
    /// <summary>Initialized once by its context, then ticked every frame.</summary>
    public class BuildingsEventsDispatcher : IInitializable, ITickable
    {
        public void Initialize()
        {
        }

        public void Tick()
        {
        }
    }
}
