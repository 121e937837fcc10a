/*
 * Tuning data for the necromancer boss. NecroData is an asset created from the editor's create
 * menu; NecroBoss reads it through bossDef.additionalBossData. NecroHelperData is a serializable
 * block nested in it that configures the helper book, which NecroBoss passes to the NecroHelper it
 * creates.
 */
using UnityEngine;
using System;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "NecroData", menuName = "DQ2/Boss/NecroData")]
    public class NecroData : TinyData {

        /// <summary>
        /// Unpaused seconds the boss stays hidden during the parry teleport.
        /// </summary>
        [Header("Teleport Parry")]
        public float teleportParryTime;

        [Header("Teleport Transport")]
        public float teleportMoveTime;
        /// <summary>
        /// Seconds between path teleports once the boss is below one-third HP.
        /// </summary>
        public float teleportMoveCD;

        [Header("State Shifting")]
        public AnimPaletteData palAnimLunar;
        public AnimPaletteData palAnimQuake;
        public AnimPaletteData palAnimSpawn;
        public AnimPaletteData palAnimLightning;
        public DamageData bookSlamDamage;
        [Header("Book Slam")]
        public float bookSlamRadius = 1.5f;

        [Header("Lunar Beam")]
        public DamageData lunarBeamDamage;

        [Header("Lightning Cast")]
        public DamageData lightingDamage;

        [Header("Monster Spawning")]
        public Spawnables monsterSpawnables;

        [Header("PoofEffect")]
        public GenEffectPoofArgs paperPoof;

        /// <summary>
        /// quakeSpawnSpeed scales the downward speed of the quake line.
        /// </summary>
        [Header("Monster Quake")]
        public float quakeSpawnSpeed; 
        /// <summary>
        /// Distance the quake line must travel between obstacles.
        /// </summary>
        public float quakeSpawnDist;
        public Vector2 quakeRandOffset;
        public DamageData quakeDamage;

        [Header("Necro Helper Book")]
        public NecroHelperData helperBookData;

        /// <summary>
        /// Percent taken off the book's cast interval per phase index. For example, 10 at phase
        /// index 2 removes 20%.
        /// </summary>
        [Range(0, 100)]
        [Tooltip("Depeding on the boss current phase the time will be modified")]
        public float helperBookCastTimeMod;
        /// <summary>
        /// Base seconds between book casts for each school, before the phase reduction.
        /// </summary>
        public float helperBookLunarCastTime;
        public float helperBookQuakeCastTime;
        public float helperBookSpawnCastTime;
        public float helperBookLightningCastTime;

        /// <summary>
        /// Unpaused seconds of the reading channel during which a school shift can be interrupted.
        /// </summary>
        public float stateShiftingInteruptTime = 2f;
    }

    [Serializable]
    public class NecroHelperData
    {
        // Public Fields                                                                 /
        public float hpBase = 10f;
        public float hpGrowth = 1f;
        public Vector2 spawnPos;
        public float wanderSpeed = 1f;
        public Vector2 wanderCenter;
        public Vector2 wanderSize;
        public float goToPlayerSpeed = 1f;
        public float goToPlayerSmoothTime = 1f;
        public float wanderRotSpeed = 1f;
        public float wanderSmoothTime = 1f;
        public TinySprite.HighlightArgs onDamageHighlight;
        public float interuptShakeAmount =0.25f;
        public float interuptShakeTime=1f;

        [Tooltip("The Book will move to X amount of random places before choosing a random player lane position")]
        public int moveToPlayerCount = 2;
        public Vector2 colliderOffset;
        public float colliderRadius;

        [Header("Attacks")]
        public Vector2 projectileShootPos;

        [Header("Spawnable")]
        public int enemySpawnId;
        /// <summary>
        /// Base number of monsters the book summons in the quake school.
        /// </summary>
        public int enemySpawnCount;
        /// <summary>
        /// Extra monsters per phase index added to enemySpawnCount.
        /// </summary>
        public int enemySpawnCountGrowth;
        public Vector2 enemySpawnPos;
        /// <summary>
        /// Maximum random offset, on each axis, from the book's spawn point.
        /// </summary>
        public float enemySpawnRadius;

        [Header("Bite")]
        public float healBase=10f;
        /// <summary>
        /// Heal added per boss level above 1 to healBase in the book's spawn-school heal.
        /// </summary>
        public float healGrowth=1f;
        public Vector2 bitePosOffset;
        public float biteRadius;
        public DamageData biteDamage;

    }
}
