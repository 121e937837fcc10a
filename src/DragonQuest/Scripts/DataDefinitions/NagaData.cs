/*
 * Holds the Naga boss's tuning values, grouped by attack, as an asset created from the editor's
 * create menu. NagaBoss reads it from its boss definition at init and looks up each attack's
 * timings, offsets and damage here. EggFallArgs carries the egg-drop settings that the snake
 * summon passes along with each egg.
 */
using UnityEngine;
using System;
using CALNEVEL;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "NagaData", menuName = "DQ2/Boss/NagaData")]
    public class NagaData : TinyData
    {
        [Header("Sleep")]
        public float sleepCastTime;
        public float sleepWaitTime;
        public float sleepProjCastY;
        public DamageData sleepDamage;
        [Header("SummonSnakes")]
        public float summonSnakesCastTime;
        public Vector2 summonBoundsPos;
        public Vector2 summonBoundsSize;
        /// <summary>
        /// Indexed by the boss's current phase index, so it needs one entry per phase. The summon
        /// cast time is split across this count: 3 seconds and 4 snakes gives one egg every 0.75
        /// seconds.
        /// </summary>
        public int[] summonSnakeCount;
        public float afterSummonWait = 2f;
        public int snakeBaseLevel = 10;
        public EggFallArgs eggFallArgs;
        [Header("SpikeStrike")]
        public float spikeStrikeCastTime;
        public float spikeMoveSpeed;
        public float spikeEffectDist;
        public float spikeRockDist;
        public Vector2 spikeRockSpawnOffset;
        public Vector2 spikeSpawnPos;
        public Vector2 spikeBurstPos;
        public float spikeBurstWait = 2;
        public float spikeDamageWait = 0.3f;
        [Range(0,1)]
        public float spikeBurstJumpAmount = 0.5f;
        public DamageData spikeDamage;
        [Header("SnakeTurret")]
        public float snakeTurretCastTime;
        public Vector2 snakeTurretPos;
        public int snakeTurretBaseLevel = 10;
        [Header("ZigzagStrike")]
        public float speedModifier = 2f;
        public Vector2 zigzagPosition;
        public float zigzagRadius;
        public float zigzagDamageModifier = 1f;
        public float dustEmitTime = 0.4f;
        public Vector2 petrifyFXOffset;
        [Header("Petrify")]
        public float petrifyOffsetY = 6f;
        public DamageData petrifyDamage;
        [Header("Poison")]
        public float poisonStatusMultiplier = 1f;
    }
    [Serializable]
    public class EggFallArgs
    {
        public float spawnPosY;
        public GenEffectType egg = GenEffectType.SnakeEgg;
        public GenEffectType shadow = GenEffectType.MediumShadow;
        public float shadowShowTime = 0.6f;
        public float fallTime = 1f;
    }
}
