using System;

namespace CALNEVEL
{
	// The chance weight of a target rarity (in a round's targetWeights) or of a target id (in its idWeights).
	[Serializable]
	public class ArcheryTargetWeight
	{
		public ArcheryTargetRarity rarity;
		public int id;
		public int weight = 1;
	}
}
