using System;

namespace CALNEVEL
{
	// a UTC date and time as the def files write it
	[Serializable]
	public class SerializableDateTime
	{
		public int year = 1;
		public int month = 1;
		public int day = 1;
		public int hour;
		public int minute;
		public int second;

		public DateTime ToDateTime
		{
			get { return new DateTime(year, month, day, hour, minute, second, DateTimeKind.Utc); }
		}
	}
}
