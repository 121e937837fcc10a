using System;

namespace CALNEVEL
{
	[Serializable]
	public class EndRushRequest : AuthenticatedServerRequest
	{
		public int rushId;
		public bool completed;
		public int monsterKills;
		public int bossKills;
		public int runTimeInMiliseconds;
	}
}
