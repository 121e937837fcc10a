using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    [Serializable]
    public class MonsterSpawnParams : ICloneable
    {
        public int monsterID = -1;
        public int weight = 1;
        public MonsterStateDef alternateStateDef;
        public int alternatePalette = -1;

        public MonsterSpawnParams CloneIt()
        {
            return this.Clone() as MonsterSpawnParams;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        public static MonsterSpawnParams GetRandomSpawnParam(List<MonsterSpawnParams> spawnParams)
        {
            int[] weights = new int[spawnParams.Count];
            for (int i = 0; i < spawnParams.Count; i++)
            {
                weights[i] = spawnParams[i].weight;
            }
            return spawnParams[CALNEVEL.Utils.Array.Weights(weights)];
        }

        // the player's level moved by the offset, kept within the spawn's level range
        public static int GetMonsterSpawnLevel(int minLevel, int maxLevel, int levelOffset)
        {
            return Mathf.Clamp(Game.player.GetLevel() + levelOffset, minLevel, maxLevel);
        }
    }
}
