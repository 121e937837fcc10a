using System;

namespace CALNEVEL
{
	[Serializable]
	public class PlayerAchievementInst
	{
		public int achieveId;
		public int progress;
		public int rewardedLevel;

		[NonSerialized]
		public PlayerAchievementDef def;

		public int ReachedLevel
		{
			get
			{
				int reached = 0;
				while (reached < def.goals.Length && progress >= def.goals[reached])
				{
					reached++;
				}
				return reached;
			}
		}
	}
}
