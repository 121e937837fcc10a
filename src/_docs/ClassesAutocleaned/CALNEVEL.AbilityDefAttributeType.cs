/*
 * Lists attribute choices, with None as value 0, the default, ahead of three named attributes.
 */
namespace CALNEVEL
{
	public enum AbilityDefAttributeType
	{
		None,
		STR,
		INT,
		DEX
	}
}
