/*
 * Holds small static helpers: a null-tolerant setter for 2D circle colliders and a condition-list
 * evaluator. SetLastRequiredCheck scans a condition list, recursing into appended sub-lists, to
 * derive the indices from which EvaluateConditions may return early, and OperatorEvaluate maps a
 * comparison kind onto two integers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
	public static class ColliderUtils
	{
		/// <summary>
		/// A null collider is ignored instead of throwing.
		/// </summary>
		public static void Set(this CircleCollider2D collider, float radius, Vector2 offset)
		{
			if (collider == null)
			{
				return;
			}

			collider.radius = radius;
			collider.offset = offset;
		}
	}

	public static class ConditionalEvaluator
	{
		/// <summary>
		/// Each condition's result replaces the previous one, so without an early exit the last
		/// condition decides, and an empty list returns true. Example: results true, false, true
		/// with lastFalseIndex 1 and lastTrueIndex 2 stop at index 1 and return false.
		/// </summary>
		public static bool EvaluateConditions(List<ICondition> conditions, int lastFalseIndex, int lastTrueIndex, object arg = null)
		{
			bool result = true;
			for (int i = 0; i < conditions.Count; i++)
			{
				result = conditions[i].Evaluate(arg);

				if (i >= lastFalseIndex && !result)
				{
					return result;
				}

				if (i >= lastTrueIndex && result)
				{
					return result;
				}
			}

			return result;
		}

		/// <summary>
		/// Lists with fewer than two conditions return zeros without recursing. The first
		/// condition's Appending is ignored, and later OR or AND entries overwrite earlier ones, so
		/// the last index of each kind is kept.
		/// </summary>
		public static LastRequiredValues SetLastRequiredCheck(List<ICondition> conditions)
		{
			int temp_lastFalse = 0;
			int temp_lastTrue = 0;
			if (conditions.Count > 1)
			{
				for (int i = 0; i < conditions.Count; i++)
				{
					if (i > 0 && conditions[i].Appending == ConditionAppending.OR)
					{
						temp_lastTrue = i;
					}
					else if (i > 0 && conditions[i].Appending == ConditionAppending.AND)
					{
						temp_lastFalse = i;
					}

					var appended = conditions[i].AppendedConditions;
					if (conditions[i].CanAppend && (appended.Count) > 0)
					{
						var lastRequired = SetLastRequiredCheck(appended);
						conditions[i].LastTrue = lastRequired.lastTrue;
						conditions[i].LastFalse = lastRequired.lastFalse;
					}
				}
			}
			return new LastRequiredValues(temp_lastFalse, temp_lastTrue);
		}

		/// <summary>
		/// Any comparison value not handled below yields false.
		/// </summary>
		public static bool OperatorEvaluate(int instanceNumber, int definitionNumber, ConditionComparison compareType)
		{
			switch (compareType)
			{
				case ConditionComparison.Equalto:
					return instanceNumber == definitionNumber;
				case ConditionComparison.GreaterThan:
					return instanceNumber > definitionNumber;
				case ConditionComparison.GreaterThanOrEqualTo:
					return instanceNumber >= definitionNumber;
				case ConditionComparison.LessThan:
					return instanceNumber < definitionNumber;
				case ConditionComparison.LessThanOrEqualTo:
					return instanceNumber <= definitionNumber;
				case ConditionComparison.NotEqualTo:
					return instanceNumber != definitionNumber;
				default:
					return false;
			}
		}
	}

	/// <summary>
	/// Holds the two early-exit indices computed by SetLastRequiredCheck.
	/// </summary>
	public class LastRequiredValues
	{
		public int lastTrue;
		public int lastFalse;

		public LastRequiredValues(int t, int f)
		{
			lastTrue = t;
			lastFalse = f;
		}

		public void AssignValues(out int lTrue, out int lFalse)
		{
			lTrue = lastTrue;
			lFalse = lastFalse;
		}
	}
}
