using System;

namespace CALNEVEL
{
	[Serializable]
	public class DEBUG_GiveItemResponse : BaseServerResponse
	{
		public bool success;
		public ItemInst itemInst;
	}
}
