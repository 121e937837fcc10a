using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_GiveItemRequest : AuthenticatedServerRequest
	{
		public int itemDefId;
		public int count;
	}
}
