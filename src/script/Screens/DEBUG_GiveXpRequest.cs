using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_GiveXpRequest : AuthenticatedServerRequest
	{
		public int xp;
	}
}
