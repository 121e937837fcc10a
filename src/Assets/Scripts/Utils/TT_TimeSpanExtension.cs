using System;

namespace CALNEVEL
{
	public static class TT_TimeSpanExtension
	{
		// "1:05:09" with hours, "5:09" without
		public static string ToHMSTimeLeftString(this TimeSpan span)
		{
			if (span < TimeSpan.Zero)
			{
				span = TimeSpan.Zero;
			}

			int hours = (int)span.TotalHours;
			if (hours > 0)
			{
				return hours.ToString() + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
			}
			return span.Minutes.ToString() + ":" + span.Seconds.ToString("00");
		}

		// its two largest units, e.g. "2d 5h", "1h 5m", "5m 9s"
		public static string ToCondensedHMSLeftString(this TimeSpan span)
		{
			if (span < TimeSpan.Zero)
			{
				span = TimeSpan.Zero;
			}

			if (span.TotalDays >= 1d)
			{
				return ((int)span.TotalDays).ToString() + "d " + span.Hours.ToString() + "h";
			}
			if (span.TotalHours >= 1d)
			{
				return span.Hours.ToString() + "h " + span.Minutes.ToString() + "m";
			}
			return span.Minutes.ToString() + "m " + span.Seconds.ToString() + "s";
		}

		// the span in its largest whole unit, e.g. "3 days", from the localized text of that unit
		public static string LocalizedFormattedSpan(this TimeSpan span)
		{
			string token;
			int value;
			if (span.TotalDays >= 1d)
			{
				token = "ui_common_timespan_days";
				value = (int)span.TotalDays;
			}
			else if (span.TotalHours >= 1d)
			{
				token = "ui_common_timespan_hours";
				value = (int)span.TotalHours;
			}
			else if (span.TotalMinutes >= 1d)
			{
				token = "ui_common_timespan_minutes";
				value = (int)span.TotalMinutes;
			}
			else
			{
				token = "ui_common_timespan_seconds";
				value = Math.Max(0, (int)span.TotalSeconds);
			}
			return LocalizationManager.GetText(token).Replace("{VALUE}", value.ToString());
		}
	}
}
