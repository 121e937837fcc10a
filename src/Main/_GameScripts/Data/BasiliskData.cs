/*
 * Editor-created asset holding the basilisk's tuning values, which BasiliskBoss reads through the
 * boss definition's extra data.
 */
using UnityEngine;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "BasiliskData", menuName = "DQ2/Boss/BasiliskData")]
    public class BasiliskData : TinyData
    {
        #region Inspector Fields

        [Header("BloodDrain")]
        public TinySprite.HighlightArgs onDrainHighlight;
        [Header("AcidBreath")]
        public Vector2 acidCloudPos;
        public MovingHazardArgs cloudArgs;
        [Header("SnakeSkin")]
        public TinySprite.HighlightArgs snakeSkinHighlight;
        public Vector2 dustSpawnOffset;

        [Header("Underground Knockup")]
        public DamageData knockupDamage;
        /// <summary>
        /// Jump strength given to the player by the underground knockup, limited to 0–1 in the
        /// inspector.
        /// </summary>
        [Range(0f, 1f)]
        public float knockupAmount;
        public float knockupDamageWait;
        public float knockupDamageFallWait;

        /// <summary>
        /// Time between dust bursts while the boss is underground.
        /// </summary>
        [Header("Underground")]
        public float undergroundEffectTime = .6f;
        #endregion
    }
}
