using System;

namespace CALNEVEL
{
	[Serializable]
	public class EndRushResponse : BaseServerResponse
	{
		public bool success;
		public int freePlayTimestampUnix;
		public RewardData rewardData;
	}
}
