using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_DeleteAccountRequest : AuthenticatedServerRequest
	{
		public PlatformType platformType;
		public string platformId;
		public bool deleteOldData;
	}
}
