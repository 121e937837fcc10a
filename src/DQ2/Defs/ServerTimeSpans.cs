using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	[Serializable]
	public class ServerTimeSpans
	{
		public List<ServerTimeSpan> timeSpans = new List<ServerTimeSpan>();

		public bool IsActive
		{
			get { return GetActiveTimeSpan() != null; }
		}

		public ServerTimeSpan GetActiveTimeSpan()
		{
			for (int i = 0; i < timeSpans.Count; ++i)
			{
				if (timeSpans[i].IsActive)
				{
					return timeSpans[i];
				}
			}
			return null;
		}
	}
}
