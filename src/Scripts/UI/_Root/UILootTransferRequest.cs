using System;

namespace CALNEVEL
{
	public class UILootTransferRequest : UIRequest
	{
		public LootTransferMode mode;
		public ILootDrop[] lootToTransfer;
		public Action closeCallback;
	}
}
