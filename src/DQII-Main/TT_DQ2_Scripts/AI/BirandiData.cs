/*
 * A ScriptableObject asset, created from the Unity asset menu, that holds tuning values for a
 * boss: summon timing, Zu and Warg spawning, feathers, parry, retreat, shroud and cast time. The
 * inspector headers group the fields. No logic lives here, and other code reads every field.
 */
namespace CALNEVEL
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "BirandiData", menuName = "DQ2/Boss/BirandiData")]
    public class BirandiData : TinyData
    {
        public float summoningHoldWait;

        [Header("BeastAttack")]
        public float beastAttackPosY;

        [Header("Zu")]
        public float zuRushHeadShowTime = 1f;
        /// <summary>
        /// Per-phase values such as additionalZuPerPhase and zuSpawnDelayPhaseDrop are steps
        /// applied for each boss phase, not totals.
        /// </summary>
        public int additionalZuPerPhase = 1;
        public float zuSpawnDelay = 2f;
        public float zuSpawnDelayPhaseDrop = 0.1f;
        public float zuXLaneOffset = 0.5f;
        /// <summary>
        /// A MovingHazardArgs sets the hazard's effect type, its damage box and offset, its move
        /// speed, and whether it returns to its start after reaching the end.
        /// </summary>
        public MovingHazardArgs zuHazard;

        [Header("Zu Feather Attack")]
        public float featherSpreadAngle = 45f;
        public float featherCenterRadius = 1f;

        public float featherSpurtWait;
        public Vector2 featherSpawnOffset;
        public DamageData featherDamageData;

        [Header("Warg")]
        public int additionalWargsPerPhase = 1;
        public float wargSpawnDelay = 2f;
        public float wargSpawnDelayPhaseDrop = 0.1f;
        public MovingHazardArgs wargHazard;

        [Header("Parry")]
        public float parryKnockBackAmount = 0.3f;
        public float parryKnockBackTime = 0.1f;

        [Header("Retreat")]
        public float jumpBackAmount = 1f;
        public float jumpBackTime = 0.2f;

        [Header("Shroud")]
        public float shroudSummonTime = 3f;
        public int alterClickHp = 2;
        public float beastAttackRadius = 1f;

        [Header("Cast Time Reduction")]
        public float castTimeReduction = 0.1f;
    }
}
