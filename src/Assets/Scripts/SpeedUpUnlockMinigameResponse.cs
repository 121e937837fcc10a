using System;

namespace CALNEVEL
{
	[Serializable]
	public class SpeedUpUnlockMinigameResponse : BaseServerResponse
	{
		public bool success;
		public bool purchasedSpeedUp;
		public long newGemBalance;
		public int freePlayCharges;
	}
}
