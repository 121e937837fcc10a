using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	// The player's fishing state: the rod's durability and when it last mended, the lure equipped, the records of the
	// nooks fished, and the overall fishing rank. The lures owned come from the lure items in the inventory.
	[Serializable]
	public class AnglerData
	{
		public float rodDurability;
		public int equippedLureId;
		public int lastRodRepairTickUnixTimestamp;
		public int overallRank;
		public int overallPrevRank;
		public List<FishNookInstance> nookInstances = new List<FishNookInstance>();

		[NonSerialized]
		public List<LureInstance> lureInstances = new List<LureInstance>();
		[NonSerialized]
		public LureInstance equippedLureInstance;
		[NonSerialized]
		Dictionary<int, FishNookInstance> _nooks;

		public void Initialize()
		{
			_nooks = new Dictionary<int, FishNookInstance>();
			for (int i = 0; i < nookInstances.Count; i++)
			{
				_nooks[nookInstances[i].id] = nookInstances[i];
			}
			RefreshLureInstances();
		}

		// one lure instance per lure item owned (the default lure always), keeping the counts not yet sent
		public void RefreshLureInstances()
		{
			List<LureInstance> old = lureInstances ?? new List<LureInstance>();
			lureInstances = new List<LureInstance>();
			LureDef[] defs = DefManager.fishingDefFile.lureDefs;
			int defaultId = DefManager.fishingDefFile.defaultLureDefId;
			for (int i = 0; i < defs.Length; i++)
			{
				LureDef def = defs[i];
				LureInstance inst = old.Find(x => x.defId == def.id && x.dirty);
				if (inst == null)
				{
					ItemInst item = PlayerManager.GetItemInstance(def.itemDefId);
					if (item == null && def.id == defaultId)
					{
						item = new ItemInst { itemDefId = def.itemDefId, count = 1 };
					}
					if (item != null && (item.count > 0 || def.id == defaultId))
					{
						inst = new LureInstance(item, def);
					}
				}
				if (inst != null)
				{
					lureInstances.Add(inst);
				}
			}
			equippedLureInstance = lureInstances.Find(x => x.defId == equippedLureId);
		}

		public LureInstance EquipLure(int lureDefId)
		{
			LureInstance inst = lureInstances.Find(x => x.defId == lureDefId);
			if (inst == null)
			{
				RefreshLureInstances();
				inst = lureInstances.Find(x => x.defId == lureDefId);
			}
			if (inst != null)
			{
				equippedLureId = lureDefId;
				equippedLureInstance = inst;
			}
			return inst;
		}

		public FishNookInstance GetNookInstance(int nookId)
		{
			if (_nooks == null)
			{
				Initialize();
			}
			FishNookInstance inst;
			_nooks.TryGetValue(nookId, out inst);
			return inst;
		}

		public void SetNookData(FishNookInstance nook)
		{
			if (nook == null)
			{
				return;
			}
			if (_nooks == null)
			{
				Initialize();
			}
			nookInstances.RemoveAll(x => x.id == nook.id);
			nookInstances.Add(nook);
			_nooks[nook.id] = nook;
		}

		// the overall fishing score: the best scores of all the nooks added up
		public int FishScore()
		{
			int total = 0;
			for (int i = 0; i < nookInstances.Count; i++)
			{
				total += nookInstances[i].score;
			}
			return total;
		}

		// the server's copy has taken in the lures lost: the items now hold those counts
		public void UpdateAnglerData(AnglerData server)
		{
			if (server == null)
			{
				return;
			}
			rodDurability = server.rodDurability;
			lastRodRepairTickUnixTimestamp = server.lastRodRepairTickUnixTimestamp;
			overallRank = server.overallRank;
			overallPrevRank = server.overallPrevRank;
			for (int i = 0; i < server.nookInstances.Count; i++)
			{
				SetNookData(server.nookInstances[i]);
			}
			for (int i = 0; i < lureInstances.Count; i++)
			{
				LureInstance lure = lureInstances[i];
				if (lure.dirty)
				{
					lure.dirty = false;
					lure.itemInst.count = lure.lureCount;
				}
			}
		}

		public void UpdateOverallLeaderboardRankForNook(int nookId, LeaderboardEntryData data)
		{
			FishNookInstance nook = GetNookInstance(nookId);
			if (nook != null)
			{
				nook.rank = data.rank;
				nook.prevRank = data.prevRank;
			}
		}

		public void UpdateOverallLeaderboardRankForAll(LeaderboardEntryData data)
		{
			overallRank = data.rank;
			overallPrevRank = data.prevRank;
		}
	}
}
