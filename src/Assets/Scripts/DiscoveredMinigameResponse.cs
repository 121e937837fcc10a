using System;

namespace CALNEVEL
{
	[Serializable]
	public class DiscoveredMinigameResponse : BaseServerResponse
	{
		public bool success;
		public MinigameInst minigameInst;
		public int freePlayCharges;
	}
}
