using System;

namespace CALNEVEL
{
	[Serializable]
	public class UpgradeGearResponse : BaseServerResponse
	{
		public bool success;
		public long goldBalance;
		public long gemBalance;
		public int newLevel;
	}
}
