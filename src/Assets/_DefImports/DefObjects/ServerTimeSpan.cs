using System;

namespace CALNEVEL
{
	[Serializable]
	public class ServerTimeSpan
	{
		[DateTimeAttribute]
		public string startTime;
		[DateTimeAttribute]
		public string endTime;
		public bool isWeekly;
		public bool isMonthly;

		public DateTime startDateTime
		{
			get { return Recur(Parse(startTime)); }
		}

		private DateTime EndDateTime
		{
			get
			{
				DateTime start = Parse(startTime);
				return Recur(start) + (Parse(endTime) - start);
			}
		}

		public bool IsActive
		{
			get { return ServerManager.StartAndEndWithinCurrentTime(startDateTime, EndDateTime); }
		}

		public TimeSpan TimeLeft
		{
			get { return ServerManager.GetTimeSpanLeft(EndDateTime); }
		}

		public int TimeLeftUnix
		{
			get { return ServerManager.GetTimeLeftUnix(EndDateTime); }
		}

		private static DateTime Parse(string dateTime)
		{
			DateTime parsed;
			DateTime.TryParse(dateTime, out parsed);
			return parsed;
		}

		// weekly and monthly spans repeat: move the start into the current week or month
		private DateTime Recur(DateTime start)
		{
			DateTime now = ServerManager.CurrentDateTime;
			if (isWeekly)
			{
				DateTime day = now.AddDays((int)start.DayOfWeek - (int)now.DayOfWeek);
				DateTime weekly = new DateTime(day.Year, day.Month, day.Day, start.Hour, start.Minute, start.Second);
				if (weekly > now && weekly.AddDays(-7) + (Parse(endTime) - start) > now)
				{
					weekly = weekly.AddDays(-7);
				}
				return weekly;
			}
			if (isMonthly)
			{
				return new DateTime(now.Year, now.Month, Math.Min(start.Day, DateTime.DaysInMonth(now.Year, now.Month)), start.Hour, start.Minute, start.Second);
			}
			return start;
		}
	}
}
