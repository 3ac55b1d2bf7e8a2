/*
 * Provides the statistic keys that quests refer to: fixed names for game-wide statistics, and
 * builders that join a prefix and a zone name into a per-zone key.
 */
namespace Zaltanix.IdleMarket.Quests
{
	public class QuestConstants
	{
		public const string REACHPARKING_LEVEL = "REACHPARKING_LEVEL";

		public const string TRUCKS_COLLECTED = "TRUCKS_COLLECTED";

		public const string REACH_EVOLUTION = "REACH_EVOLUTION";

		public const string REACH_MONEY = "REACH_MONEY";

		public const string REACH_AD = "REACH_AD";

		public const string CUSTOM_SPEED = "CUSTOM_SPEED";

		public const string MANAAGER_OFFLINE = "MANAAGER_OFFLINE";

		public const string CASHIER_HIRE = "CASHIER_HIRE";

		/// <summary>
		/// Each builder appends the zone exactly as given, so zone "A" yields "BUILD_A"; a null
		/// zone yields just the prefix, because C# string concatenation treats null as empty.
		/// </summary>
		public static string GetBuildStatistic(string zone)
		{
			return "BUILD_" + zone;
		}

		public static string GetReachLevelStatistic(string zone)
		{
			return "REACHLEVEL_" + zone;
		}

		public static string GetAttendedCustomerStatistic(string zone)
		{
			return "ATTENDEDCUSTOMERS_" + zone;
		}

		public static string GetHireEmployeesStatistic(string zone)
		{
			return "HIRE_EMPLOYEES_" + zone;
		}

		public static string GetSalaryStatistic(string zone)
		{
			return "SALARY_PROMOTION_" + zone;
		}

		public static string GetManagerLevelStatistic(string zone)
		{
			return "MANAGER_" + zone;
		}

		public static string GetCashierLevelStatistic(string zone)
		{
			return "CASHIER_" + zone;
		}
	}
}
