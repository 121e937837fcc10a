using System;

namespace CALNEVEL
{
	[Serializable]
	public class SaveRewardGearRequest : AuthenticatedServerRequest
	{
		public long[] rewardGearIds;
	}
}
