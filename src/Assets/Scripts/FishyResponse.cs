using System;

namespace CALNEVEL
{
	// The server's fishing state after an update, with the items of the fish caught.
	[Serializable]
	public class FishyResponse : BaseServerResponse
	{
		public bool success;
		public AnglerData anglerData;
		public ItemInst[] newFishItemInsts;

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
