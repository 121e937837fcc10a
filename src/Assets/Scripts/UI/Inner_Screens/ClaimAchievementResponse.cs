using System;

namespace CALNEVEL
{
	[Serializable]
	public class ClaimAchievementResponse : BaseServerResponse
	{
		public bool success;
		public int achieveId;
		public int newRewardedLevel;
		public long gemBalance;
	}
}
