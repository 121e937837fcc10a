using System;

namespace CALNEVEL
{
	public class UIChooseChestRoundOverRequest : UIRequest
	{
		public int numUnopenedChests;
		public int numHearts;
		public int round;
		public int bonusPoints;
		public Action closeCallback;
	}
}
