using System;

namespace CALNEVEL
{
	[Serializable]
	public class SellMerchantRequest : AuthenticatedServerRequest
	{
		public int merchantId;
		public MerchantItemType itemType;
		public long itemId;
		public int count;
	}
}
