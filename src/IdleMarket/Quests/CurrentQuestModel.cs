/*
 * Holds the active quest's id, context, progress, counter range and money prize.
 */
using Zaltanix.Core.Game.Base.Model.Quests;
namespace Zaltanix.IdleMarket.Quests
{
	public class CurrentQuestModel
	{
		public const string NO_QUEST = "-1";

		public string currentQuestId = NO_QUEST;
		public Quest.EContext context;
		public double progress;
		public string visualProgress = "";
		public string statistic;

		public double startCounter;
		public double objective;
		public double moneyPrize;

		/// <summary>
		/// Amount left to count from startCounter to objective, floored at 1: objective 10 and
		/// start 4 gives 6, while objective 3 and start 3 gives 1.
		/// </summary>
		public double VisualObjective {
			get {
				double result = objective - startCounter;
				if (result < 1) {
					return 1;
				} else {
					return result;
				}
			}
		}
	}
}
