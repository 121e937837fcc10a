using System;

namespace CALNEVEL
{
	[Serializable]
	public class SaveRewardGearResponse : BaseServerResponse
	{
		public bool success;
		public GearInstance[] newGear;
	}
}
