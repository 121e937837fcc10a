using System;

namespace CALNEVEL
{
	// One minecart minigame: the cart, its hearts, the points for emeralds and for hearts picked up at full health,
	// the coin combo, and how much faster the cart gets each lap.
	[Serializable]
	public class MinecartMadnessDef
	{
		public int id;
		public MinecartDef minecartDef = new MinecartDef();
		public int maxHearts = 3;
		[UnityEngine.Tooltip("Quarter hearts a wrench (heart pickup) mends")]
		public int heartQuartersPerWrench = 4;
		public int pointsPerEmerald = 10;
		public int pointsPerHeartIfFullHP = 50;
		public int comboCoinsReq = 5;
		public int comboMaxLevel = 4;
		public float comboMultiplier = 1f;
		public float onLoopSpeedIncrease;
	}
}
