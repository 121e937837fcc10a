using System;

namespace CALNEVEL
{
	[Serializable]
	public class SellGearResponse : BaseServerResponse
	{
		public bool success;
		public long goldBalance;
	}
}
