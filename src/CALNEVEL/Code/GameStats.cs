using System;
using System.Collections.Generic;

namespace CALNEVEL
{
	[Serializable]
	public class GameStats
	{
		public long battleId = -1;
		public SessionStats sessionStats = new SessionStats();
		public AreaStats areaStats;
		public MinigameDef currentMiniGameDef;

		public int loopCount;
		public float distance;
		public int kills;
		public float damageDealt;
		public MonsterDef killedBy;

		public int goldEarned;
		public int gemsEarned;
		public float xpEarned;

		public List<ILootDrop> collectedLoot = new List<ILootDrop>();
		public List<ILootDrop> unsecuredLoot = new List<ILootDrop>();
		public int numSecuredLoot;

		public void AddLoot(ILootDrop lootDrop)
		{
			collectedLoot.Add(lootDrop);
		}

		public void AddNewLoot(ILootDrop lootDrop)
		{
			if (lootDrop is GearInstance || lootDrop is ChestInst)
			{
				unsecuredLoot.Add(lootDrop);
			}
		}
	}
}
