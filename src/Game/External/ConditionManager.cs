using System.Collections.Generic;

namespace CALNEVEL
{
	// Checks the conditions of map nodes and node components against the player's progress.
	public static class ConditionManager
	{
		public static bool MeetsAllConditions(Player player, List<Condition> conditions)
		{
			if (conditions == null)
			{
				return true;
			}

			for (int i = 0; i < conditions.Count; i++)
			{
				if (!MeetsCondition(player, conditions[i]))
				{
					return false;
				}
			}
			return true;
		}

		// Player.GetConditionalValue gives a count for the progress conditions, a roll of 0-99 for the random chance,
		// and otherwise the required value itself when the condition holds (-1 when it doesn't).
		static bool MeetsCondition(Player player, Condition condition)
		{
			int value = player.GetConditionalValue(condition);
			switch (condition.type)
			{
				case ConditionType.PlayerLevel:
				case ConditionType.WorldLoopNumber:
				case ConditionType.MonsterMasteryScore:
				case ConditionType.MinecartLap:
					return value >= condition.requiredValue;
				case ConditionType.RandomChance:
					return value < condition.requiredValue;
			}
			return value == condition.requiredValue;
		}
	}
}
