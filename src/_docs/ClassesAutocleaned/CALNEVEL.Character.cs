/*
 * None is -1, so the thirty named characters run from 0 to 29. COUNT is 30, and TOTAL is an alias
 * with the same value. The default value 0 is the first named character, not None.
 */
namespace CALNEVEL
{
	public enum Character
	{
		None = -1,
		Sydney,
		Adelyn,
		Celina,
		Gus,
		Halmon,
		Ludvig,
		Mixy,
		Mona,
		Moxy,
		Olly,
		Snux,
		Tilly,
		Trimly,
		GenMale,
		GenFemale,
		Zaru_True,
		Zaru_Dragon,
		Ember,
		EmberUnknown,
		GoblinQueen,
		DarkElfDruid,
		Rydian,
		UnknownMale,
		Merchant,
		Naga,
		Necromancer,
		Koroking,
		AvianBoss,
		UnknownFemale,
		AncientBasilisk,
		COUNT,
		TOTAL = COUNT
	}
}
