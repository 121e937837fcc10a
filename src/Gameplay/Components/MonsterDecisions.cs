using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	// The decisions of a monster state, in order of priority.
	[Serializable]
	public class MonsterDecisions
	{
		public List<MonsterDecision> monsterDecisions = new List<MonsterDecision>();
	}
}
