using System;

namespace CALNEVEL
{
	// A lure: the item it is in the inventory, and how much more it draws the fish that like it.
	[Serializable]
	public class LureDef
	{
		public int id;
		public int itemDefId;
		public float intrigue = 1f;

		public ItemDef ItemDef
		{
			get { return DefManager.GetItemDef(itemDefId); }
		}

		public string IconName()
		{
			return ItemDef.IconSpriteName;
		}
	}
}
