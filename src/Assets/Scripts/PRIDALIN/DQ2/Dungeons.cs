using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALNEVEL
{
	/// <summary>
	/// Records dungeon completion and attempt registries,
	/// as well as whether or not a dungeon has been opened for the first time and is new.
	/// </summary>
	[Serializable]
	public class DungeonData
	{
		/// <summary>
		/// Records the total completion count and attempt count for a dungeon.
		/// </summary>
		public DungeonInst[] dungeonInsts = new DungeonInst[0];
		
		/// <summary>
		/// Extra number of times the user's daily play count can be increased.
		/// </summary>
		public int bonusPlayCount = 0;
		
		/// <summary>
		/// Last time the daily play count was reset.
		/// </summary>
		public int freePlayTimestampUnix = 0;

		/// <summary>
		/// Lookup table to allow quick checking if a specific dungeon has been seen.
		/// </summary>
		private Dictionary<int, DungeonInst> _dungeonInsts;
		
		/// <summary>
		/// Rebuilds the lookup from the serialized array. It must run before GetInst,
		/// HasDiscoveredDungeon or any other lookup, because _dungeonInsts stays null until then.
		/// </summary>
		public void Initialize()
		{
			_dungeonInsts = new Dictionary<int, DungeonInst>();

			for(int i = 0; i < dungeonInsts.Length; i++)
			{
				DungeonInst dungeon = dungeonInsts[i];
				
				dungeon.Init();
				// Dictionary.Add throws on a repeated dungeonDefId, so the saved array must hold
				// each dungeon only once.
				_dungeonInsts.Add(dungeon.dungeonDefId, dungeon);
			}
		}
		
		public DungeonInst GetInst(int defId)
		{
			DungeonInst inst = null;
			
			if (_dungeonInsts.TryGetValue(defId, out inst) )
				return inst;
			else
				return null;
		}
		
		public void SetDungeonDefAndInst(DungeonId id, out DungeonInst inst, out DungeonDef def)
		{
			inst = GetInst((int)id);
			def = DefManager.GetDungeonDef(id);
		}
		
		public bool HasDiscoveredDungeon(DungeonId id)
		{
			return _dungeonInsts.ContainsKey((int)id);
		}
		
		public bool HasNewDungeon()
		{
			bool ret = false;
			
			// Scans the serialized array rather than the lookup, so it works before Initialize.
			dungeonInsts.RunFuncOnAll(x => {
				if (x.isNew)
					ret = true;
			});
			
			return ret;
		}
		
		public void SetNewFastestTime(DungeonId id, long newFastestTimeMiliSeconds)
		{
			int dungeonDefId = (int)id;
			
			// Quest progress is added on every call, even for an unknown dungeon or a slower time.
			QuestManager.AddQuestProgress(TaskType.CompleteDungeon, (int)id, 1, true);
			
			DungeonInst dungeonInst = null;
			
			if (_dungeonInsts.TryGetValue(dungeonDefId, out dungeonInst) == true)
			{
				// A stored time of 0 means no time has been recorded yet, so any finish counts as
				// a new best.
				if (dungeonInst.fastestTimeMiliseconds == 0 || newFastestTimeMiliSeconds < dungeonInst.fastestTimeMiliseconds)
				{
					dungeonInst.hasBetterLocalScore = true;
					
					TimeSpan timeSpan 	= TimeSpan.FromSeconds(Game.currentDungeon.currentDungeonTime);
					// Shows minutes and seconds as two digits each, e.g. 75 seconds shows as
					// 01:15.
					String score 		= string.Format("{0,-2:00}:{1,-2:00}", timeSpan.Minutes, timeSpan.Seconds);
					
					ScreenHUD.instance.QueueEvent(LocalizationManager.GetText("dungeon_new_time"), score, UIAnimationType.NONE, 3f, null);
					
					dungeonInst.fastestTimeMiliseconds = newFastestTimeMiliSeconds;
				}
			}
		}
		
		public void SetCompletedTimes(EndDungeonResponse response)
		{
			int dungeonDefId = response.dungeonDefId;
			
			DungeonInst dungeonInst = null;
			
			if (_dungeonInsts.TryGetValue(dungeonDefId, out dungeonInst) == true)
			{
				// isNew is raised only on the move from zero to one completion, and is saved at
				// once so the flag survives a restart.
				if (dungeonInst.completedTimes == 0 && response.completedTimes == 1)
				{
					dungeonInst.isNew = true;
					Game.SaveLocalDataToDisk();
				}
				
				dungeonInst.completedTimes = response.completedTimes;
				dungeonInst.attempts = response.attempts;
			}
		}

		public void AddDungeonInst(DungeonInst inst)
		{
			// Throws if the dungeon is already present.
			_dungeonInsts.Add(inst.dungeonDefId, inst);
			
			// Rebuilds the serialized array from the lookup so that saving includes the new
			// instance.
			dungeonInsts = _dungeonInsts.Values.ToArray();
		}
		
		public int GetTotalDungeonsCompleted()
		{
			int ret = 0;
			
			foreach(DungeonInst dungeonInst in _dungeonInsts.Values)
				ret += dungeonInst.completedTimes;
			
			return ret;
		}

		public void UpdateOverallLeaderboardRank(int defId, LeaderboardEntryData data)
		{
			DungeonInst inst = GetInst(defId);
			if (inst != null)
			{
				inst.rank = data.rank;
				inst.prevRank = data.prevRank;

				// Once the leaderboard holds the same score as the local best, the local best is
				// no longer ahead.
				if (data.score == inst.fastestTimeMiliseconds)
				{
					inst.hasBetterLocalScore = false;
				}
			}
		}
	}
}
