using System;

namespace CALNEVEL
{
	[Serializable]
	public class OutpostSyncRequest : AuthenticatedServerRequest
	{
		public long[] securedGearIds;
		public long[] securedChestIds;
	}
}
