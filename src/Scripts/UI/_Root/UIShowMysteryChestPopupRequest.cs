using System;

namespace CALNEVEL
{
	public class UIShowMysteryChestPopupRequest : UIRequest
	{
		public MysteryChestInst mysteryChest;
		public Action onComplete;
	}
}
