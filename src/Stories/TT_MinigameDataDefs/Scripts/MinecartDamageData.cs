using System;

namespace CALNEVEL
{
	// How high and how long the minecart hops when it takes a small, medium or large hit.
	[Serializable]
	public class MinecartDamageData
	{
		public float hopAmountSml = 0.1f;
		public float hopTimeSml = 0.2f;
		public float hopAmountMed = 0.2f;
		public float hopTimeMed = 0.25f;
		public float hopAmountLrg = 0.3f;
		public float hopTimeLrg = 0.3f;
	}
}
