using System.Collections.Generic;

namespace CALNEVEL
{
	// keeps the gear of the given types (all of it when there are none)
	public static class GearFilter
	{
		public static void Filter(List<IInventoryItem> items, GearType[] types)
		{
			if (types == null || types.Length == 0)
			{
				return;
			}
			items.RemoveAll(item =>
			{
				GearInstance gear = item as GearInstance;
				return gear != null && System.Array.IndexOf(types, gear.GearDef.type) < 0;
			});
		}
	}
}
