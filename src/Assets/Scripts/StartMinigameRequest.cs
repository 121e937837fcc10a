using System;

namespace CALNEVEL
{
	[Serializable]
	public class StartMinigameRequest : AuthenticatedServerRequest
	{
		public int minigameDefId;
	}
}
