using System;

namespace CALNEVEL
{
	[Serializable]
	public class EndMinigameResponse : BaseServerResponse
	{
		public bool success;
		public int minigameDefId;
		public int prizeResetTimestampUnix;
		public int[] claimedPrizeIds;
		public int[] oneTimePrizeInsts;
		public RewardData rewardData;
	}
}
