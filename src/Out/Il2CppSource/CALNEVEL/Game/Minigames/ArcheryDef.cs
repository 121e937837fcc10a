using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	// One archery minigame (id = its minigame def id): the time and arrows given, where the arrow stack, the tracks
	// and the back wall are in its section, how accuracy scales the score, and its rounds and hit streak bonuses.
	[Serializable]
	public class ArcheryDef
	{
		public int id;
		public float totalTime = 60f;
		public int startingArrowCount = 20;
		public float arrowSpeed = 10f;

		public Vec2 arrowStackBotLeft = new Vec2();
		public Vec2 arrowStackSpacing = new Vec2();
		public int arrowStackBottomWidth = 5;
		public float backWallY;

		public float trackMinY;
		public float trackMaxY;
		public float trackXOffSet;

		[UnityEngine.Tooltip("Score multiplier of a bullseye, an inner ring and an outer ring hit")]
		public float accuracyMod_0 = 3f;
		public float accuracyMod_1 = 2f;
		public float accuracyMod_2 = 1f;

		public List<ArcheryTrackDef> archeryTracks = new List<ArcheryTrackDef>();
		public List<ArcheryRoundDef> rounds = new List<ArcheryRoundDef>();
		public List<ArcheryStreakDef> streakDefs = new List<ArcheryStreakDef>();
	}
}
