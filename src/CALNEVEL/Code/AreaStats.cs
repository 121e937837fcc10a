using System;
using UnityEngine;

namespace CALNEVEL
{
	// How the player did in the area being crossed: the monsters killed of those spawned and the time taken, graded
	// against the area's ideal time into a rank of 0 to 3 stars that earns part of the area's gold reward.
	[Serializable]
	public class AreaStats
	{
		public const int MAX_RANK = 3;

		public MapAreaDef def;
		public int kills;
		public int totalSpawned;
		public float time;
		public int rank;
		public long bonusGold;

		float _startTime;

		public AreaStats(MapAreaDef def)
		{
			this.def = def;
			_startTime = Time.time;
		}

		public void SetFinalAmounts()
		{
			time = Time.time - _startTime;
			float killShare = totalSpawned > 0 ? Mathf.Clamp01((float)kills / totalSpawned) : 1f;
			float timeShare = (def.idealTime > 0f && time > def.idealTime) ? def.idealTime / time : 1f;
			float score = (killShare + timeShare) * 0.5f;
			rank = Mathf.Clamp(Mathf.FloorToInt(score * (MAX_RANK + 1)), 0, MAX_RANK);
			bonusGold = (long)def.goldReward * rank / MAX_RANK;
		}
	}
}
