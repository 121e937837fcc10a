using System;
using UnityEngine;

namespace CALNEVEL
{
	[Serializable]
	public class PlayerRushInst
	{
		public RushId rushId;
		public int freePlayTimeStampUnix;

		[NonSerialized]
		public int monsterKills;
		[NonSerialized]
		public int bossKills;
		[NonSerialized]
		public float currentRunTime;

		public int GemCost
		{
			get
			{
				TimeSpan timeLeft = ServerManager.GetTimeSpanUntil(freePlayTimeStampUnix);
				return Mathf.Max(1, Mathf.CeilToInt(DefManager.rushDefFile.gemCostPerSecond * (float)timeLeft.TotalSeconds));
			}
		}
	}
}
