using System.Collections.Generic;

namespace CALNEVEL
{
	public class EquipSlotTypeComparer : IEqualityComparer<EquipSlotType>
	{
		public bool Equals(EquipSlotType x, EquipSlotType y)
		{
			return x == y;
		}

		public int GetHashCode(EquipSlotType obj)
		{
			return (int)obj;
		}
	}
}
