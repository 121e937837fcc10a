using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	// An action the monster takes when all of the conditions pass (or when there are none).
	[Serializable]
	public class MonsterDecision
	{
		public List<MonsterCondition> conditions = new List<MonsterCondition>();
		public MonsterStateAction action;
	}
}
