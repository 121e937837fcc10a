using System;
using System.Collections.Generic;
using System.Linq;

namespace CALNEVEL
{
	// The minigames the player discovered, and the free plays they have (charges, when the next comes, bonus plays).
	[Serializable]
	public class MinigameData
	{
		public MinigameInst[] minigameInsts = new MinigameInst[0];
		public int freePlayCharges;
		public int freePlayTimestampUnix;
		public int bonusPlayCount;
		public int prizeResetTimestampUnix;

		[NonSerialized]
		Dictionary<int, MinigameInst> _insts;

		public void Initialize()
		{
			_insts = new Dictionary<int, MinigameInst>();
			for (int i = 0; i < minigameInsts.Length; i++)
			{
				minigameInsts[i].Init();
				_insts[minigameInsts[i].minigameDefId] = minigameInsts[i];
			}
		}

		public MinigameInst GetInst(int minigameDefId)
		{
			MinigameInst inst;
			_insts.TryGetValue(minigameDefId, out inst);
			return inst;
		}

		public bool HasDiscoveredMinigame(int minigameDefId)
		{
			return _insts.ContainsKey(minigameDefId);
		}

		public void AddMinigameInst(MinigameInst inst)
		{
			_insts[inst.minigameDefId] = inst;
			minigameInsts = _insts.Values.ToArray();
		}

		public void UpdateClaimedPrizes(int prizeResetTimestampUnix, int minigameDefId, int[] claimedPrizeIds, int[] oneTimePrizeIds)
		{
			this.prizeResetTimestampUnix = prizeResetTimestampUnix;
			MinigameInst inst = GetInst(minigameDefId);
			if (inst != null)
			{
				inst.claimedPrizeIds = claimedPrizeIds ?? new int[0];
				inst.oneTimePrizeIds = oneTimePrizeIds ?? new int[0];
			}
		}

		public void UpdateOverallLeaderboardRank(int minigameDefId, LeaderboardEntryData data)
		{
			MinigameInst inst = GetInst(minigameDefId);
			if (inst != null)
			{
				inst.rank = data.rank;
				inst.prevRank = data.prevRank;
				inst.highestScore = Math.Max(inst.highestScore, data.score);
			}
		}
	}
}
