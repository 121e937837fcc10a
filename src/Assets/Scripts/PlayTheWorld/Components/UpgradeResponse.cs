using System;

namespace CALNEVEL
{
	[Serializable]
	public class UpgradeResponse : BaseServerResponse
	{
		public bool success;
		public long goldBalance;
		public long gemBalance;
	}
}
