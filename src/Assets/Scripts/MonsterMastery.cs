using System.Collections.Generic;

namespace CALNEVEL
{
	public class MonsterMastery
	{
		private static readonly int[] MASTERY_KILL_GOALS = { 10, 100, 1000 };

		private Dictionary<int, MonsterStatInst> _stats = new Dictionary<int, MonsterStatInst>();

		public void Init(MonsterStatInst[] monsterStats)
		{
			_stats = new Dictionary<int, MonsterStatInst>();
			if (monsterStats == null)
			{
				return;
			}
			for (int i = 0; i < monsterStats.Length; i++)
			{
				_stats[monsterStats[i].monsterDefId] = monsterStats[i];
			}
		}

		private MonsterStatInst GetOrCreateStats(int monsterId)
		{
			MonsterStatInst stats;
			if (!_stats.TryGetValue(monsterId, out stats))
			{
				stats = new MonsterStatInst { monsterDefId = monsterId };
				_stats.Add(monsterId, stats);
			}
			return stats;
		}

		private static int GetMasteryLevelForKills(long kills)
		{
			int level = 0;
			while (level < MASTERY_KILL_GOALS.Length && kills >= MASTERY_KILL_GOALS[level])
			{
				level++;
			}
			return level;
		}

		public void AddMonsterKill(MonsterDef monsterDef)
		{
			MonsterStatInst stats = GetOrCreateStats(monsterDef.id);
			int levelBefore = GetMasteryLevelForKills(stats.kills);
			stats.kills++;
			if (GetMasteryLevelForKills(stats.kills) > levelBefore)
			{
				UI.QueueEventOnScreen(LocalizationManager.GetText("ui_common_mastery"), monsterDef.Name, UIAnimationType.MonsterMasteryScore);
			}
		}

		public void KilledByMonster(int monsterId)
		{
			GetOrCreateStats(monsterId).killedBy++;
		}

		// what the battle sync sends the server, which gives it back at sign-in
		public MonsterStatInst[] GetMonsterStats()
		{
			return new List<MonsterStatInst>(_stats.Values).ToArray();
		}

		public long GetKillCount(int monsterId)
		{
			MonsterStatInst stats;
			return _stats.TryGetValue(monsterId, out stats) ? stats.kills : 0;
		}

		public long GetKilledByCount(int monsterId)
		{
			MonsterStatInst stats;
			return _stats.TryGetValue(monsterId, out stats) ? stats.killedBy : 0;
		}

		public bool HasKilledMonster(int monsterId)
		{
			return GetKillCount(monsterId) > 0;
		}

		public bool HasSeenMonster(int monsterId)
		{
			return GetKillCount(monsterId) > 0 || GetKilledByCount(monsterId) > 0;
		}

		public int GetMasteryLevel(MonsterDef monsterDef)
		{
			return GetMasteryLevelForKills(GetKillCount(monsterDef.id));
		}

		public int GetMonsterMasteryPoints()
		{
			int points = 0;
			foreach (MonsterStatInst stats in _stats.Values)
			{
				points += GetMasteryLevelForKills(stats.kills);
			}
			return points;
		}
	}
}
