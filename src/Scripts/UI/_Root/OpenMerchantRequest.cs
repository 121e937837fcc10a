using System;

namespace CALNEVEL
{
	[Serializable]
	public class OpenMerchantRequest : AuthenticatedServerRequest
	{
		public int merchantId;
		public int playerLevel;
	}
}
