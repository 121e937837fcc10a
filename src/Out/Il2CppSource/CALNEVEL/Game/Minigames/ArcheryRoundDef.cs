using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	// A round: how many targets come and how often, how much faster they move, and which targets they are, picked
	// by rarity weights or, with useIdWeights, by target id weights.
	[Serializable]
	public class ArcheryRoundDef
	{
		public int spawnCount = 10;
		public float spawnRate = 1f;
		public float targetMoveSpeedMod;
		public List<ArcheryTargetWeight> targetWeights = new List<ArcheryTargetWeight>();
		public bool useIdWeights;
		public List<ArcheryTargetWeight> idWeights = new List<ArcheryTargetWeight>();
	}
}
