using System;

namespace CALNEVEL
{
	[Serializable]
	public class SwitchKeyItemStatusRequest : AuthenticatedServerRequest
	{
		public int keyItemId;
		public int newStatus;
	}
}
