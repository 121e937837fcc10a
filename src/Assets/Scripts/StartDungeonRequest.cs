using System;

namespace CALNEVEL
{
	[Serializable]
	public class StartDungeonRequest : AuthenticatedServerRequest
	{
		public int dungeonDefId;
		public bool foundNaturally;
	}
}
