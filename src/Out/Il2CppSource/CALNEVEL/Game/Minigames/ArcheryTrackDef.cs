using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	// A row targets slide along: the rarities of targets it carries and how much its hits are worth.
	[Serializable]
	public class ArcheryTrackDef
	{
		public float rowMultiplier = 1f;
		public List<ArcheryTargetRarity> targetTypes = new List<ArcheryTargetRarity>();
	}
}
