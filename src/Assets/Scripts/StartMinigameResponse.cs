using System;

namespace CALNEVEL
{
	[Serializable]
	public class StartMinigameResponse : BaseServerResponse
	{
		public bool success;
		public int freePlayTimestampUnix;
		public int bonusPlayCount;
		public int freePlayCharges;
	}
}
