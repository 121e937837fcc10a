using System;

namespace CALNEVEL
{
	[Serializable]
	public class SaveClaimedLootRequest : AuthenticatedServerRequest
	{
		public long[] claimedGearIds;
		public long[] claimedChestIds;
	}
}
