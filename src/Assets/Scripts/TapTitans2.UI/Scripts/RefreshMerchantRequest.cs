using System;

namespace CALNEVEL
{
	[Serializable]
	public class RefreshMerchantRequest : AuthenticatedServerRequest
	{
		public int merchantId;
		public int playerLevel;
		public int gemCost;
	}
}
