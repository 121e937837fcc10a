using System;

namespace CALNEVEL
{
	// A fishing rod, owned as a key item: how much use it takes before it needs repair, and how much tension its line
	// holds against a fighting fish.
	[Serializable]
	public class RodUpgradeDef
	{
		public KeyItemTypes keyItem;
		public float durability = 100f;
		public float tensionRating = 10f;
	}
}
