using System;

namespace CALNEVEL
{
	public class UIRecycleGearRequest : UIRequest
	{
		public GearInstance gear;
		public Action refreshCallback;
	}
}
