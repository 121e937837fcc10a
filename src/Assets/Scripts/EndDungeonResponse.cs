using System;

namespace CALNEVEL
{
	[Serializable]
	public class EndDungeonResponse : BaseServerResponse
	{
		public bool success;
		public int dungeonDefId;
		public long fastestTimeMiliseconds;
		public int completedTimes;
		public int attempts;
	}
}
