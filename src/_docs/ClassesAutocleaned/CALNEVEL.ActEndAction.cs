/*
 * Values are explicit, and Next is an alias of Continue, so both equal 0 and ToString may show
 * either name.
 */
namespace CALNEVEL
{
	public enum ActEndAction
	{
		Continue = 0,
		Goto = 1,
		EndScene = 2,
		SuspendScene = 3,
		Next = Continue
	}
}
