using System;

namespace CALNEVEL
{
	[Serializable]
	public class RewardData
	{
		public bool valid;
		public long gold;
		public long gems;
		public int xp;
		public ItemInst[] items;
		public GearInstance[] gear;
		public GearInstance[] pendingGear;

		public bool IsEmpty()
		{
			return gold <= 0
				&& gems <= 0
				&& xp <= 0
				&& (items == null || items.Length == 0)
				&& (gear == null || gear.Length == 0)
				&& (pendingGear == null || pendingGear.Length == 0);
		}
	}
}
