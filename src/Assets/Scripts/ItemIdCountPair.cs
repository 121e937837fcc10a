using System;

namespace CALNEVEL
{
	[Serializable]
	public class ItemIdCountPair
	{
		public int itemDefId;
		public int count;
	}
}
