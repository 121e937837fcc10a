/*
 * Editor-created asset holding the boss's three monster spawn waves and the offset for root
 * spawns. Init resets every wave and is called from the boss's OnInit before any wave spawns.
 */
using UnityEngine;

namespace CALNEVEL
{
	[CreateAssetMenu(fileName = "HeartBossData", menuName = "DQ2/Boss/HeartBossData")]
	public class HeartBossData : TinyData
	{
        public MonsterSpawnWave mandorasSpawnWave;
		public MonsterSpawnWave treantSpawnWave;
		public MonsterSpawnWave parasitePlantSpawnWave;

		[Header("Root")]
		public Vector2 rootSpawnOffset;

		public void Init()
        {
			mandorasSpawnWave.Init();
            treantSpawnWave.Init();
            parasitePlantSpawnWave.Init();
        }
	}
}
