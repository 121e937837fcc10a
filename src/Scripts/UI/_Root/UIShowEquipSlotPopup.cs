using System;

namespace CALNEVEL
{
	public class UIShowEquipSlotPopup : UIRequest
	{
		public IInventoryItem itemToEquip;
		public EquipSlotType equipSlotType;
		public Action onEquip;
	}
}
