using System;

namespace CALNEVEL
{
	public class UIGearDetailsRequest : UIRequest
	{
		public GearInstance gear;
		public CharacterClassInst classInst;
		public bool showSell;
		public bool showReroll;
		public bool showUpgrade;
		public bool showBuy;
		public Action buyCallback;
	}
}
