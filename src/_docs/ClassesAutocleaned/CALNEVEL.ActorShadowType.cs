/*
 * Three shadow sizes, then None at 3; Count is 4, the number of members before it.
 */
namespace CALNEVEL
{
	public enum ActorShadowType
	{
		ShadowSmall,
		ShadowMedium,
		ShadowLarge,
		None,
		Count
	}
}
