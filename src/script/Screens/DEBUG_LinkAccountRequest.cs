using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_LinkAccountRequest : AuthenticatedServerRequest
	{
		public PlatformType platformType;
		public string platformId;
		public int newPlayerId;
	}
}
