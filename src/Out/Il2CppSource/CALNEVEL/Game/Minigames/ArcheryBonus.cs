using System;

namespace CALNEVEL
{
	// A powerup a target can drop on a bullseye, with its chance weight.
	[Serializable]
	public class ArcheryBonus
	{
		public ArcheryBonusType type;
		public int weight = 1;
	}
}
