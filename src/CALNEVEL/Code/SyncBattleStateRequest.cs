using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	[Serializable]
	public class SyncBattleStateRequest : AuthenticatedServerRequest
	{
		public long battleId;
		public int classDefId;
		public int level;
		public float xp;
		public long gold;
		public ItemIdCountPair[] usedItems;
		public List<int> visitedAreaIds;
		public MonsterStatInst[] monsterStats;
		public int distance;
	}
}
