using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_UnlockDashTownRequest : AuthenticatedServerRequest
	{
		public string json;
	}
}
