using System;

namespace CALNEVEL
{
	// The player's record at a fishing nook (best score and leaderboard rank) and the fish living there now.
	[Serializable]
	public class FishNookInstance
	{
		public int id;
		public int score;
		public int rank;
		public int prevRank;
		public FishInstance[] existingFish = new FishInstance[0];

		public FishNookDef Def
		{
			get { return DefManager.GetFishingNookDefById(id); }
		}
	}
}
