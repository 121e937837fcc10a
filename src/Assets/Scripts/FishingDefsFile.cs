using System;

namespace CALNEVEL
{
	[Serializable]
	public class FishingDefsFile : BaseDataFile
	{
		public int defaultLureDefId;
		public float durabilityReplenish;
		public int durabilityReplenishIntervalSeconds = 60;

		public FishNookDef[] fishingNookDefs;
		public FishDef[] fishDefs;
		public LureDef[] lureDefs;
		public RodUpgradeDef[] rodUpgradeDefs;

		public FishNookDef GetFishingNookDefById(int id)
		{
			return Array.Find(fishingNookDefs, x => x.id == id);
		}

		public FishNookDef GetFishingNookDefByAreaId(int areaId)
		{
			return Array.Find(fishingNookDefs, x => x.areaId == areaId);
		}

		public FishDef GetFishDefById(int id)
		{
			return Array.Find(fishDefs, x => x.id == id);
		}

		public LureDef GetLureDefById(int id)
		{
			return Array.Find(lureDefs, x => x.id == id);
		}

		public RodUpgradeDef GetRodUpgradeByKeyItem(KeyItemTypes keyItem)
		{
			return Array.Find(rodUpgradeDefs, x => x.keyItem == keyItem);
		}
	}
}
