using System;

namespace CALNEVEL
{
	[Serializable]
	public class DungeonInst
	{
		public int dungeonDefId;
		public int completedTimes;
		public int attempts;
		public long fastestTimeMiliseconds;
		public int rank;
		public int prevRank;

		[NonSerialized]
		public bool isNew;
		[NonSerialized]
		public bool hasBetterLocalScore;

		public void Init()
		{
			if (Game.localDataInstance.CheckForNotification(dungeonDefId, NotificationType.Dungeon))
			{
				isNew = true;
			}
		}
	}
}
