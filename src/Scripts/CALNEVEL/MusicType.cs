/*
 * Music tracks numbered from RollingHills 0 to RuinedTemple 27, with NONE at -1 and COUNT at 28.
 * Adding a track before COUNT raises COUNT. Inserting a track mid-list shifts the value of every
 * later track.
 */
using UnityEngine;

namespace CALNEVEL
{
    public enum MusicType
    {
        NONE = -1,
		RollingHills = 0,
		CavesForgotten,
		GoblinMines,
		ShroudedForest,
		Boss,
		Menu,
		TitanCity,
		DashTown,
		OvergrownCaves,
		ForestTemple,
		Revive,
		GameOver,
		Minigame,
		FoggyBog,
		CastleDoom,
		GoblinFortress,
		CharacterCreate,
		MainTheme,
		VictoryFanfare,
		IntroMusic,
		MinecartMadness,
		Fishing,
		FishingFightsOn,
		VictoryLoop,
		ShiftingSands,
		CityOfTheDead,
		UndeadCitadel,
		RuinedTemple,

		COUNT
    }
}
