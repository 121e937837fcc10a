using System;

namespace CALNEVEL
{
	[Serializable]
	public class DiscoveredMinigameRequest : AuthenticatedServerRequest
	{
		public int minigameDefId;
	}
}
