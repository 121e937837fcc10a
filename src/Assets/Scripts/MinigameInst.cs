using System;

namespace CALNEVEL
{
	// The player's record of a minigame they discovered: best score, leaderboard rank, and the prizes claimed (the
	// score prizes since the last prize reset, and the one-time prizes ever).
	[Serializable]
	public class MinigameInst
	{
		public int minigameDefId;
		public int highestScore;
		public int rank;
		public int prevRank;
		public int[] claimedPrizeIds = new int[0];
		public int[] oneTimePrizeIds = new int[0];

		[NonSerialized]
		public bool isNew;

		public void Init()
		{
			if (Game.localDataInstance.CheckForNotification(minigameDefId, NotificationType.Minigame))
			{
				isNew = true;
			}
		}
	}
}
