using System;

namespace CALNEVEL
{
	[Serializable]
	public class DiscoveredDungeonResponse : BaseServerResponse
	{
		public bool success;
		public DungeonInst dungeonInst;
	}
}
