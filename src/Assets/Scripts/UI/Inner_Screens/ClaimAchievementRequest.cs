using System;

namespace CALNEVEL
{
	[Serializable]
	public class ClaimAchievementRequest : AuthenticatedServerRequest
	{
		public int achieveId;
		public int rewardedLevel;
	}
}
