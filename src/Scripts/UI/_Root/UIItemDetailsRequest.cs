using System;

namespace CALNEVEL
{
	public class UIItemDetailsRequest : UIRequest
	{
		public CharacterClassInst characterClass;
		public ItemInst item;
		public bool showSell;
		public bool showUse;
		public CmpInventoryItem inventoryItem;
		public Action buyCallback;
		public string cost;
		public CurrencyType currencyType;
		public string quantity;
	}
}
