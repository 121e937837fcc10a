using System;

namespace CALNEVEL
{
	[Serializable]
	public class GearShopCostValues
	{
		public float gearLvGrowth;
		public float gearCostRandMod;
		public int goldPerGem = 1;
		public float sellRate;

		public float basicMult = 1f;
		public float magicMult = 1f;
		public float rareMult = 1f;
		public float mythicMult = 1f;
		public float legendaryMult = 1f;

		public float GetRarityMult(Rarity rarity)
		{
			switch (rarity)
			{
				case Rarity.Magical: return magicMult;
				case Rarity.Rare: return rareMult;
				case Rarity.Mythic: return mythicMult;
				case Rarity.Legendary: return legendaryMult;
			}
			return basicMult;
		}
	}
}
