/*
 * Subtypes: NONE 0, Magi 1, Knight 2, Boss 3. COUNT is 4.
 */
namespace CALNEVEL
{	
	public enum MonsterSubType
	{
		NONE = 0,
		Magi,
		Knight,
		Boss,

		COUNT
	}
}
