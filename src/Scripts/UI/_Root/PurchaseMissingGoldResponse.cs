using System;

namespace CALNEVEL
{
	[Serializable]
	public class PurchaseMissingGoldResponse : BaseServerResponse
	{
		public bool success;
		public long newGoldBalance;
		public long newGemBalance;
		public ItemInst[] items;
	}
}
