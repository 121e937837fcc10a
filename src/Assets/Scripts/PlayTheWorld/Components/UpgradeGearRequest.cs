using System;

namespace CALNEVEL
{
	// raises a gear's level by one for gold
	[Serializable]
	public class UpgradeGearRequest : AuthenticatedServerRequest
	{
		public long gearId;
	}
}
