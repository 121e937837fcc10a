using System;

namespace CALNEVEL
{
	[Serializable]
	public class DiscoveredDungeonRequest : AuthenticatedServerRequest
	{
		public int dungeonDefId;
	}
}
