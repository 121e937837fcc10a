using System;

namespace CALNEVEL
{
	[Serializable]
	public class EndDungeonRequest : AuthenticatedServerRequest
	{
		public static bool inRequest = false;
		public int dungeonDefId;
		public int runTimeInMiliseconds;
		public bool completed;
	}
}
