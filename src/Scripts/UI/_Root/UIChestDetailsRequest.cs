using System;

namespace CALNEVEL
{
	public class UIChestDetailsRequest : UIRequest
	{
		public ChestInst chest;
		public bool showButtons;
		public Action buyCallback;
		public string buyCost;
		public CurrencyType costType;
	}
}
