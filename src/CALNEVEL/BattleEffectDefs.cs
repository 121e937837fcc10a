/*
 * Groups the tuning values for battle effects into serializable blocks, all held by one
 * BattleEffectDefs asset. Most blocks pair a DamageData with a SoundSequenceType and add base and
 * growth scalars for damage, radius, duration or counts. How those scalars are combined is left to
 * the code that reads them. Field initializers only give defaults for new assets or newly added
 * blocks, and values saved in the asset replace them. Several blocks have identical fields but are
 * separate types, so editing one leaves the others unchanged.
 */
using System;
using UnityEngine;

namespace CALNEVEL
{
    [Serializable]
    public class MeteorData
    {
        public DamageData damageData;
        public SoundSequenceType soundSequence;

        public float damageBase = 100f;
        public float damageGrowth = 1.5f;
    }

    [Serializable]
    public class EarthRuptureData
    {
        public Vector2 damagePositionOffset;
        public DamageData damageData;
        public SoundSequenceType soundSequence;

        public float damageBase = 15f;
        public float damageGrowth = 1f;

        public float radiusGrowth = 0.05f;
    }

    [Serializable]
    public class LavaGeyserData
    {
        public DamageData damageData;
        public SoundSequenceType soundSequence;

        public float damageBase = 15f;
        public float damageGrowth = 1f;

        public float radiusGrowth = 0.05f;
    }

    [Serializable]
    public class NagaCurseData
    {
        public Vector2 effectPos;
        public DamageData damageData;
        public TinySprite.HighlightArgs highlight; 
        public SoundSequenceType  soundSequence;

        public float damageTime = 0.2f;

        public float radiusGrowth = 0.05f;
    }

    [Serializable]
    public class EarthSpikeData
    {
        public DamageData damageData;
        public SoundSequenceType soundSequence;

        public float damageBase = 15f;
        public float damageGrowth = 1f;

        public float radiusGrowth = 0.05f;
    }

    [Serializable]
    public class LunarBeamData
    {
        public DamageData damageData;
        public SoundSequenceType soundSequence;

        public float damageBase = 15f;
        public float damageGrowth = 1f;

        public float radiusGrowth = 0.05f;
    }

    [Serializable]
    public class ChainLightningData
    {
        public DamageData damageData;
        public SoundSequenceType soundSequence;

        public float damageBase = 5f;
        public float damageGrowth = 1f;
    }
    
    [Serializable]
    public class LightningBoltData
    {
        public DamageData damageData;
        public SoundSequenceType soundSequence;

        public float damageBase = 50f;
        public float damageGrowth = 0.5f;
        public float radiusGrowth = 0f;
    }
    
    [Serializable]
    public class EnemyLightningBoltData
    {
        public float radiusGrowth = 0f;
    }

    [Serializable]
    public class ShockData
    {
        public DamageData damageData;

        public SoundSequenceType soundSequence;
        public float damageBase = 25f;
        public float damageGrowth = 5f;

        public float radiusGrowth = 0f;
    }

    [Serializable]
    public class ExplosionData
    {
        public DamageData damageData;
        public SoundSequenceType soundSequence;

        public float damageBase = 25f;
        public float damageGrowth = 5f;

        public float radiusGrowth = 0f;
    }

    [Serializable]
    public class DarkData
    {
        public DamageData damageData;
        public SoundSequenceType soundSequence;

        public float damageBase = 25f;
        public float damageGrowth = 5f;

        public float radiusGrowth = 0f;
    }

    [Serializable]
    public class IceData
    {
        public DamageData damageData;
        public SoundSequenceType soundSequence;

        public float damageBase = 25f;
        public float damageGrowth = 5f;

        public float smallRadius = 1f;
        public float mediumRadius = 1f;
        public float largeRadius = 1f;
    }

    [Serializable]
    public class BlackHoleData
    {
        public DamageData damageData;
        public SoundSequenceType soundSequence;

        public float damageBase = 75f;
        public float damageGrowth = 5f;
        public float durationBase = 3f;
        public float durationGrowth = 0.025f;
        public float damageRadiusGrowth = 0.2f;
        public float gravitationRadiusBase = 2f;
        public float gravitationRadiusGrowth = 0.01f;
        public float damageRate = 0.2f;
    }

    

    [Serializable]
    public class SandStormData
    {
        public DamageData damageData;
        public SoundSequenceType soundSequence;

        public float damageBase = 75f;
        public float damageGrowth = 5f;
        public float durationBase = 3f;
        public float durationGrowth = 0.025f;
        public float damageRadiusGrowth = 0.2f;
        public float gravitationRadiusBase = 2f;
        public float gravitationRadiusGrowth = 0.01f;
        public float damageRate = 0.2f;
    }

    [Serializable]
    public class GrandFinaleWeaponSpecialData
    {
        public SoundSequenceType soundSequence;

        public int numEnemiesBase = 1;
        public float numEnemiesGrowth = 0.05f;
    }

    [Serializable]
    public class WildGrowthWeaponSpecialData
    {
        public SoundSequenceType soundSequence;

        public int numEnemiesBase = 1;
        public float numEnemiesGrowth = 0.05f;
    }
    
    [Serializable]
    public class GrandFinaleEnemyEffectData
    {
        public float damageBase;
        public float damageGrowth;

        public DamageData damageData;
        public SoundSequenceType soundSequence;

    }

    [Serializable]
    public class DivinerAuraData
    {
        public float damageRateSeconds;
        public float damageBase;
        public float damageGrowth;

        public DamageData damageData;
        public SoundSequenceType soundSequence;
    }

    [Serializable]
    public class VigilanteData
    {
        public SoundSequenceType soundSequence;
    }

    [Serializable]
    public class NightmaresEmbraceData
    {
        public SoundSequenceType soundSequence;
    }

    [Serializable]
    public class EndlessStrikeData
    {
        public float duration;
        public float damageInterval;
        public DamageData damageData;
        public SoundSequenceType soundSequence;
    }

    [Serializable]
    public class StaticShockData
    {
        public float damageBase;
        public float damageGrowth;
        public float radiusGrowth;

        public DamageData damageData;
        public SoundSequenceType soundSequence;
    }

    [Serializable]
    public class BrillianceMantleData
    {
        public int apGainPercent;
        public float damageBase;
        public float damageGrowth;
        public float radiusGrowth;

        public DamageData damageData;
        public SoundSequenceType soundSequence;
    }

    [Serializable]
    public class QuakeData
    {
        public int numRupturesBase;
        public float numRupturesGrowth;
        public SoundSequenceType soundSequence;
    }

    [Serializable]
    public class SolarFlareData
    {
        public float explosionTimer;
        public Vector2 knockback;
        public float pauseDuration;
        public float damageBase;
        public float damageGrowth;

        public DamageData damageData;
        public SoundSequenceType soundSequence;
    }

    [Serializable]
    public class BladeArmorData
    {
        public float duration;
        public int bladeCount;
        public float damageBase;
        public float damageGrowth;

        public DamageData damageData;
        public SoundSequenceType soundSequence;
    }

    [Serializable]
    public class FireArmorData
    {
        public float duration;
        public int hitCount = 3;
        public int fireCount = 5;
        public int paletteVariation;
        public DamageData damageData;
        public SoundSequenceType soundSequence;
    }

    [Serializable]
    public class AzureData
    {
        public GameObject azurePrefab;

        public Vector2 startOffset;
        public Vector2 endOffset;
        public float duration;
        public float damagePositionOffset;
        public float damageBase;
        public float damageGrowth;

        public DamageData damageData;
        public SoundSequenceType soundSequence;
    }

    [Serializable]
    public class ExcaliburData
    {
        public float damageBase;
        public float damageGrowth;

        public DamageData damageData;
        public SoundSequenceType soundSequence;
    }

    [Serializable]
    public class ShadowSoldierData
    {
        public float damageBase;
        public float damageGrowth;

        public DamageData damageData;
        public SoundSequenceType soundSequence;
    }

    [Serializable]
    public class GrandFinaleData
    {
        public float flashInLength = 0.2f;
        public float flashOutLength = 0.2f;
        public float fadeInLength = 0.1f;
        public float fadeOutLength = 0.1f;
        public float orbAppearLength = 0.1f;
        public float orbExitYPoint = 10f;
        public float orbHangoutLength = 0.6f;
        public AnimationCurve orbExitCurve;
        public float orbExitLength;
        public int numberOfOrbs;
        public float orbitSpeed;
        public float orbitRadius;
        public SoundSequenceType soundSequence;
    }

    [Serializable]
    public class EdgeOfDawnData
    {
        public float damageBase;
        public float damageGrowth;

        public DamageData damageData;
        public SoundSequenceType soundSequence;
    }

    [Serializable]
    public class BomboldAssaultData
    {
        public DamageData damageData;
        public float radiusIncrease;
    }

    [Serializable]
    public class TombstoneData
    {
        public DamageData damageData;
        public Vector2 damageOffset;
        public int numTombstonesBase = 1;
        public float numTombstonesGrowth = 1f;
        public float damageTime;
    }

    [Serializable]
    public class ZephyrData
    {
        public DamageData damageData;

        public AnimationCurve flightHeightCurve;
        public AnimationCurve flightMoveCurve;
        public float flightTimeMin;
        public float flightTimeMax;
        public float flightHeightMin;
        public float flightHeightMax;
        
        public Vector2 damageOffset;
        public Vector2 spawnPosOffset;
        public int spawnCountBase = 1;
        public float spawnCountGrowth = 0.03f;
        public float spawnDelay = 0.1f;
    }

    [Serializable]
    public class FinalBoughData
    {
        public DamageData damageData;
        /// <summary>
        /// Range limits damageTicks to 1 to 15 in the inspector only.
        /// </summary>
        [Range (1, 15)]
        public int damageTicks = 1;
        public float bonusApDamageRate;
        public float holdTime;
        public Vector2 damageOffset;
        public Vector2 spawnPosOffset;
        public float spawnDelay = 0.1f;
    }

    [Serializable]
    public class SpikedShieldData
    {
        public DamageData damageData;
        public Vector2 damageOffset;
        public Vector2 spawnPosOffset;
        public float dmgDealingTime;
        public TinySprite.HighlightArgs onDamageHighlight; 
        /// <summary>
        /// Lifetime defaults to a base of 10 with growth 0.1, and pop time and amount to 0.3 and
        /// 0.5.
        /// </summary>
        public float lifeTimeBase = 10f;
        public float lifeTimeGrowth = 0.1f;
        public float popTime = 0.3f;
        public float popAmount = 0.5f;
    }

    [Serializable]
    public class WildGrowthData
    {
        public DamageData damageData;
        public Vector2 spawnPosOffset;
        public Vector2 damageOffset;
        public TinySprite.HighlightArgs onDamageHighlight; 
        public float dmgDealingTime = 0.3f;
    }

    [Serializable]
    [CreateAssetMenu(fileName = "BattleEffectDefs", menuName = "DQ2/Defs/BattleEffectDefs")]
    public class BattleEffectDefs : TinyData
    {
        public MeteorData meteorData;
        public EarthRuptureData earthRuptureData;
        public ChainLightningData chainLightningData;
        public LightningBoltData lightningBoltData;
        public ShockData shockData;
        public ExplosionData explosionData;
        public DarkData darkData;
        public IceData iceData;
        public BlackHoleData blackHoleData;
        public EarthSpikeData earthSpikeData;
        public LavaGeyserData lavaGeyserData;
        public LunarBeamData lunarBeamData;

        public GrandFinaleWeaponSpecialData grandFinaleWeaponSpecialData;
        public GrandFinaleEnemyEffectData grandFinaleEnemyEffectData;
        public EndlessStrikeData endlessStrikeData;
        public VigilanteData vigilanteData;
        public NightmaresEmbraceData nightmaresEmbraceData;
        public DivinerAuraData divinerAuraData;
        public StaticShockData staticShockData;
        public BrillianceMantleData brillianceMantleData;
        public QuakeData quakeData;
        public SolarFlareData solarFlareData;
        public BladeArmorData bladeArmorData;
        public AzureData azureData;
        public ExcaliburData excaliburData;
        public ShadowSoldierData shadowSoldierData;
        public GrandFinaleData grandFinaleData;
        public EdgeOfDawnData edgeOfDawnData;
        public RisingSerpentData risingSerpentData;
        public BomboldAssaultData bomboldAssaultData;
        public SandStormData sandStormData;

        public NagaCurseData nagaCurseData;
        public TombstoneData tombstoneData;
        public ZephyrData zephyrData; 
        public FinalBoughData finalBoughData;
        public FireArmorData fireArmorData;

        public EnemyLightningBoltData enemyLightningBoltData;
        public SpikedShieldData spikedShieldData;
        public WildGrowthData wildGrowthData;
        public WildGrowthWeaponSpecialData wildGrowthWeaponSpecialData;
        

    }    
}
