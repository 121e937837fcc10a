/*
 * Holds serializable tuning values for a spike-based effect: timings, speeds, distances, offsets
 * and its damage, with defaults of 2 for the burst wait and monster constraint distance and 0.3
 * for the damage wait.
 */
using UnityEngine;

using CALNEVEL.Utils;
using System;

namespace CALNEVEL
{
    [Serializable]
    public class RisingSerpentData
    {
        public float spikeStrikeCastTime;

        public float spikeMoveSpeed;

        public float spikeEffectDist;

        public float spikeRockDist;

        //The offset inwhich the spike goes to for casting.
        public Vector2 gotoOffset;

        public Vector2 spikeRockSpawnOffset;

        public Vector2 spikeSpawnPos;

        public Vector2 spikeBurstPos;

        public DamageData spikeDamage;

        public float spikeBurstWait = 2;
        public float spikeDamageWait = 0.3f;

        public float constrainMonsterDist = 2;
    }
}
