using System;

namespace CALNEVEL
{
	// The lures of one kind the player has (the lure item's count); lures lost while fishing are counted down here
	// and sent to the server (dirty) with the next fishing update. The default lure is never used up.
	[Serializable]
	public class LureInstance
	{
		public int defId;
		public int lureCount;

		[NonSerialized]
		public bool dirty;
		[NonSerialized]
		public bool isNew;
		[NonSerialized]
		public ItemInst itemInst;
		[NonSerialized]
		public LureDef lureDef;

		public LureInstance(ItemInst item, LureDef def)
		{
			itemInst = item;
			lureDef = def;
			defId = def.id;
			lureCount = item.count;
			isNew = item.isNew;
		}

		public bool IsEquipped
		{
			get { return FishingManager.anglerData.equippedLureId == defId; }
		}

		public string CountString()
		{
			return lureCount.ToString();
		}
	}
}
