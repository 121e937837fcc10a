using System;
using System.Globalization;
using System.Text;

namespace CALNEVEL
{
	public static class TT_IntExtension
	{
		static readonly int[] ROMAN_VALUES = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
		static readonly string[] ROMAN_NUMERALS = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

		// 1234567 -> "1,234,567"
		public static string ToCommaString(this int value)
		{
			return value.ToString("#,0", CultureInfo.InvariantCulture);
		}

		public static string ToCommaString(this long value)
		{
			return value.ToString("#,0", CultureInfo.InvariantCulture);
		}

		// min inclusive, max exclusive
		public static bool InRange(this int value, int min, int max)
		{
			return value >= min && value < max;
		}

		public static DateTime UnixTimeSecondsToDateTime(this int unixTimeSeconds)
		{
			return TT_StringExtension.EpochTime.AddSeconds(unixTimeSeconds);
		}

		public static string ToRomanNumerals(this int value)
		{
			StringBuilder numerals = new StringBuilder();
			for (int i = 0; i < ROMAN_VALUES.Length; i++)
			{
				while (value >= ROMAN_VALUES[i])
				{
					numerals.Append(ROMAN_NUMERALS[i]);
					value -= ROMAN_VALUES[i];
				}
			}
			return numerals.ToString();
		}
	}
}
