using System;

namespace CALNEVEL
{
	[Serializable]
	public class SyncMerchantResponse : BaseServerResponse
	{
		public bool success;
		public ServerMerchantData merchantData;
	}
}
