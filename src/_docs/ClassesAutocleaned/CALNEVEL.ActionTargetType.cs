/*
 * Six target choices, numbered 0 to 5 in declared order.
 */
namespace CALNEVEL
{
	public enum ActionTargetType
	{
		Self,
		RandomMonsters,
		ClosestMonsters,
		RandomPlayers,
		ClosestPlayers,
		RelativeScreenPosition
	}
}
