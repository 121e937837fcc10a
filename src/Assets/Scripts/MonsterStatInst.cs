using System;

namespace CALNEVEL
{
	[Serializable]
	public class MonsterStatInst
	{
		public int monsterDefId;
		public long kills;
		public long killedBy;
	}
}
