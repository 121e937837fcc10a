using System;

namespace CALNEVEL
{
	// The server's fishing state after an update, with the items of the fish caught and the key item fishing gave.
	[Serializable]
	public class FishyResponse : BaseServerResponse
	{
		public bool success;
		public AnglerData anglerData;
		public ItemInst[] newFishItemInsts;
		public KeyItemInst newKeyItemInst;

		public void AddNewFishItemInsts()
		{
			if (newFishItemInsts == null)
			{
				return;
			}
			for (int i = 0; i < newFishItemInsts.Length; i++)
			{
				PlayerManager.AddItems(newFishItemInsts[i], true);
			}
		}
	}
}
