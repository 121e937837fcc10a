/*
 * Three condition kinds, numbered 0 to 2 in declared order.
 */
namespace CALNEVEL
{
	public enum ActConditionType
	{
		Container,
		MonsterKills,
		DialogChoice
	}
}
