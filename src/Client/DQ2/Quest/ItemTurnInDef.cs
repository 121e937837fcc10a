using System;

namespace CALNEVEL
{
	[Serializable]
	public class ItemTurnInDef
	{
		public int id;
		public ItemIdCountPair[] itemDefs;
	}
}
