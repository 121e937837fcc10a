using System;

namespace CALNEVEL
{
	// A hit streak bonus: after streakCount hits in a row, spawnCount bonus targets come (the target of specificId,
	// or -1 for a random one of the rarity) on the given row or a random one.
	[Serializable]
	public class ArcheryStreakDef
	{
		public int streakCount = 5;
		public int spawnCount = 1;
		public int specificId = -1;
		public ArcheryTargetRarity rarity;
		public bool randomRow = true;
		public int row;
	}
}
