using System;

namespace CALNEVEL
{
	[Serializable]
	public class EndMinigameRequest : AuthenticatedServerRequest
	{
		public int minigameDefId;
		public int score;
	}
}
