/*
 * A ScriptableObject asset, created from the Unity asset menu, that holds the frog boss's tuning.
 * FrogBoss reads it for bile projectiles, vomit spawns, the roll and its wall phase, and the long
 * tongue attack.
 */
namespace CALNEVEL
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "FrogData", menuName = "DQ2/Boss/FrogData")]
    public class FrogData : TinyData
    {
        //  Bile Projectiles

        [Header("Bile Projectils")]
        public Vector2 bileSpawnOffset;
        public DamageData bileDamage;

        //  Frog Spawning

        [Header("Vomit Spawning")]
        public TinySprite.HighlightArgs vomitFlash;
        public Vector2 vomitSpawnOffset;
        public Vector2 vomitSpawnSize;
        /// <summary>
        /// The x value is the largest random sideways push. The y value is used as set for every
        /// spawned frog.
        /// </summary>
        public Vector2 vomitForce = new Vector2(0f, -0.1f);
        public Vector2 vomitDeccel = new Vector2(0f, 0.1f);
        public float vomitTime = 1f;
        public int baseSpawnCount = 1;

        //  Rolling

        [Header("Rolling")]
        public float rollTime;
        public Vector2 rollHitBoxSize;
        public Vector2 rollHitBoxOffset;
        /// <summary>
        /// rollCurve, gotoCryPosCurve, cryScaleCurve and tongueCurve fall back to linear progress
        /// when they are null or have no keys.
        /// </summary>
        public AnimationCurve rollCurve;
        public float dustEmitTime;
        public Vector2 cryOffset;
        /// <summary>
        /// The extra scale at the end of the wall phase, added to 1.
        /// </summary>
        public float maxAirScale = 2f;
        public float hitWallTime;
        /// <summary>
        /// The cry wait runs only when the roll missed the player.
        /// </summary>
        public float cryTime = 2f;
        public float hitPlayerTime;

        public AnimationCurve gotoCryPosCurve;
        public AnimationCurve cryScaleCurve;

        // Long Tongue

        [Header("Long Tongue")]
        public DamageData tongueDamage;
        public Vector2 tongueOffset;
        public AnimationCurve tongueCurve;
        public float tongueTime = 0.5f;
        public float tongueScaleMin = 1f;
        /// <summary>
        /// The tongue's mid segment is stretched vertically between tongueScaleMin and
        /// tongueScaleMax.
        /// </summary>
        public float tongueScaleMax = 40f;
        public float tongueTipRadius = 0.5f;
    }
}
