using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_ModifyCurrencyResponse : BaseServerResponse
	{
		public long serverGoldBalance;
		public long serverGemBalance;
	}
}
