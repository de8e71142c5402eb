using System;

namespace QUARENEX
{
	/// <summary>
	/// Number and time formats shared by the views.
	/// </summary>
	public static class Converters
	{
		/// <summary>
		/// Shortens with K, M and B and at most one decimal, cut rather than rounded:
		/// 999 -> "999", 1500 -> "1.5K", 999999 -> "999.9K", 2000000 -> "2M".
		/// </summary>
		public static string ShortenNumberText(double number)
		{
			if (number >= 1000000000)
				return Shorten(number / 1000000000) + "B";
			if (number >= 1000000)
				return Shorten(number / 1000000) + "M";
			if (number >= 1000)
				return Shorten(number / 1000) + "K";
			return Math.Floor(number).ToString();
		}

		static string Shorten(double value)
		{
			return (Math.Floor(value * 10) / 10).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Seconds, rounded up, as hours, minutes and seconds from the largest unit that is not
		/// zero, showing at most maxUnits units. With padUnits every unit after the first has two
		/// digits. With padUnits and two units: 3900 -> "1h 05m", 270 -> "4m 30s", 12 -> "12s".
		/// </summary>
		public static string UnitTimerText(double seconds, bool padUnits, int maxUnits)
		{
			var total = (long)Math.Ceiling(Math.Max(seconds, 0));
			var values = new long[] { total / 3600, total / 60 % 60, total % 60 };
			var units = new string[] { "h", "m", "s" };

			var first = 0;
			while (first < units.Length - 1 && values[first] == 0)
				first++;

			var text = string.Empty;
			for (var i = first; i < units.Length && i < first + maxUnits; i++)
			{
				if (i > first)
					text += " ";
				text += (i > first && padUnits ? values[i].ToString("00") : values[i].ToString()) + units[i];
			}
			return text;
		}
	}
}
