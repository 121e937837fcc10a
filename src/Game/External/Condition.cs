using System;

namespace CALNEVEL
{
	// something the player's progress must meet (ConditionManager, Player.GetConditionalValue)
	[Serializable]
	public class Condition
	{
		public ConditionType type;
		public int requiredValue;
		public int requiredValue2;

		// a random chance is rolled once and then kept
		[NonSerialized]
		public bool canEvaluate = true;
		[NonSerialized]
		public int oneShotEvaluation;
	}
}
