using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	// One state of a state-driven monster: when it is entered, what the monster does on entering and leaving it,
	// the attribute bonuses it gives, and the decisions the monster makes while in it.
	[Serializable]
	public class MonsterStateTree
	{
		public MonsterCondition enterCondition;
		public List<MonsterCondition> additionalEnterConditions = new List<MonsterCondition>();
		public bool oneShotState;

		public MonsterStateAction enterStateAction = MonsterActionType.None;
		public MonsterStateAction exitStateAction = MonsterActionType.None;

		public RawAttributeBonus[] rawAttribBonuses;
		public FinalAttributeBonus[] finalAttribBonuses;

		public MonsterDecisions monsterDecisions;
	}
}
