using System.Collections.Generic;

namespace CALNEVEL
{
	// keeps the items of the given types (all of them when there are none)
	public static class ItemFilter
	{
		public static void Filter(List<IInventoryItem> items, ItemType[] types)
		{
			if (types == null || types.Length == 0)
			{
				return;
			}
			items.RemoveAll(item =>
			{
				ItemInst itemInst = item as ItemInst;
				return itemInst != null && System.Array.IndexOf(types, itemInst.Def.type) < 0;
			});
		}
	}
}
