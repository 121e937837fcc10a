using System;

namespace CALNEVEL
{
	[Serializable]
	public class RydianTradeInst
	{
		public int defId;
		public int remaining;
	}
}
