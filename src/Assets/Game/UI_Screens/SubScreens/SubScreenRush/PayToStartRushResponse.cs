using System;

namespace CALNEVEL
{
	[Serializable]
	public class PayToStartRushResponse : BaseServerResponse
	{
		public bool success;
		public long newGemBalance;
		public int freePlayTimestampUnix;
	}
}
