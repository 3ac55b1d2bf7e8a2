using System;
using System.Globalization;

namespace Zaltanix.IdleMarket
{
    public static class NumberExtensions
    {
        private static readonly string[] UNITS = { "", "K", "M", "B", "T", "aa", "ab", "ac", "ad", "ae", "af" };

        /// <summary>"1.5K"-style: the number in its largest thousands unit, with at most one decimal.</summary>
        public static string NumToUnitStr(this double value)
        {
            string number = value.NumToUnitStr(out string unit);
            return number + unit;
        }

        /// <summary>The number text and its unit apart: 250 gives "250" and "", 12500 gives "12.5" and "K".</summary>
        public static string NumToUnitStr(this double value, out string unit)
        {
            int index = 0;
            double scaled = Math.Floor(value);
            while (Math.Abs(scaled) >= 1000 && index < UNITS.Length - 1)
            {
                scaled /= 1000;
                index++;
            }
            unit = UNITS[index];
            scaled = index == 0 ? scaled : Math.Floor(scaled * 10) / 10;
            return scaled.ToString("0.#", CultureInfo.InvariantCulture);
        }
    }
}
