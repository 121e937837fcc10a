using System;

namespace CALNEVEL
{
	[Serializable]
	public class SpeedUpUnlockDungeonResponse : BaseServerResponse
	{
		public bool success;
		public bool purchasedSpeedUp;
		public long newGemBalance;
		public int openedAfterUnixTimestamp;
	}
}
