using System.Collections.Generic;
using System.Globalization;

namespace Zaltanix.Core.Game.Utils
{
    public enum TIME_UNIT
    {
        SE,
        MI,
        HO,
        DA,
    }
}

namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    public static class ExtensionMethods
    {
        private static readonly int[] SECONDS_IN = { 1, 60, 3600, 86400 };
        private static readonly string[] SHORT_NAMES = { "s", "m", "h", "d" };
        private static readonly string[] LONG_NAMES = { "second", "minute", "hour", "day" };

        /// <summary>
        /// "1h 5m 3s": the parts from maxUnit down to minUnit, zero parts left out, at most maxParts
        /// of them (-1: all); "0s" (of minUnit) when nothing is left.
        /// </summary>
        public static string ToShortReadableTime(this int seconds, int maxParts = -1, TIME_UNIT minUnit = TIME_UNIT.SE, TIME_UNIT maxUnit = TIME_UNIT.DA)
        {
            var parts = new List<string>();
            foreach ((int amount, int unit) in Split(seconds, minUnit, maxUnit))
            {
                if (amount > 0 && (maxParts < 0 || parts.Count < maxParts))
                {
                    parts.Add(amount + SHORT_NAMES[unit]);
                }
            }
            return parts.Count > 0 ? string.Join(" ", parts) : "0" + SHORT_NAMES[(int)minUnit];
        }

        public static string ToShortReadableTime(this float seconds)
        {
            return ((int)seconds).ToShortReadableTime();
        }

        /// <summary>"1 hour 5 minutes", every part that is not zero; "0 seconds" for none.</summary>
        public static string ToLongReadableTime(this int seconds)
        {
            var parts = new List<string>();
            foreach ((int amount, int unit) in Split(seconds, TIME_UNIT.SE, TIME_UNIT.DA))
            {
                if (amount > 0)
                {
                    parts.Add($"{amount} {LONG_NAMES[unit]}{(amount == 1 ? "" : "s")}");
                }
            }
            return parts.Count > 0 ? string.Join(" ", parts) : "0 seconds";
        }

        /// <summary>Thousands separated with dots: 12500 → "12.500".</summary>
        public static string ToDotSeparated(this int value)
        {
            return value.ToString("#,0", new NumberFormatInfo { NumberGroupSeparator = "." });
        }

        /// <summary>The amount of each unit from maxUnit down to minUnit; what is below minUnit is dropped.</summary>
        private static IEnumerable<(int amount, int unit)> Split(int seconds, TIME_UNIT minUnit, TIME_UNIT maxUnit)
        {
            int left = seconds < 0 ? 0 : seconds;
            for (int unit = (int)maxUnit; unit >= (int)minUnit; unit--)
            {
                yield return (left / SECONDS_IN[unit], unit);
                left %= SECONDS_IN[unit];
            }
        }
    }
}
