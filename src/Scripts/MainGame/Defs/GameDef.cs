using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    [CreateAssetMenu(fileName = "GameDef", menuName = "DQ2/Defs/GameDef")]
    public class GameDef : ScriptableObject
    {
        #region Large defs loaded from Resources on demand

        [ResPath] public string adventureMapPath;
        [ResPath] public string monsterDefsPath;
        [ResPath] public string autoModeDefPath;
        [ResPath] public string uiStylePath;
        [ResPath] public string cameraControllerPath;

        [NonSerialized] private MapNodesDef _adventureMap;
        [NonSerialized] private MonsterDefs _monsterDefs;
        [NonSerialized] private AutoModeDef _autoModeDef;
        [NonSerialized] private UIStyle _uiStyle;
        [NonSerialized] private CameraController _cameraController;

        public MapNodesDef AdventureMap
        {
            get
            {
                if (_adventureMap == null)
                {
                    _adventureMap = Game.LoadRes<MapNodesDef>(adventureMapPath);
                }
                return _adventureMap;
            }
            set { _adventureMap = value; }
        }

        public MonsterDefs MonsterDefs
        {
            get
            {
                if (_monsterDefs == null)
                {
                    _monsterDefs = Game.LoadRes<MonsterDefs>(monsterDefsPath);
                }
                return _monsterDefs;
            }
        }

        public AutoModeDef AutoModeDef
        {
            get
            {
                if (_autoModeDef == null)
                {
                    _autoModeDef = Game.LoadRes<AutoModeDef>(autoModeDefPath);
                }
                return _autoModeDef;
            }
        }

        public UIStyle CurrentUIStyle
        {
            get
            {
                if (_uiStyle == null)
                {
                    _uiStyle = Game.LoadRes<UIStyle>(uiStylePath);
                }
                return _uiStyle;
            }
        }

        public CameraController CameraController
        {
            get
            {
                if (_cameraController == null)
                {
                    _cameraController = Game.LoadRes<CameraController>(cameraControllerPath);
                }
                return _cameraController;
            }
        }

        // starts loading the large defs in the background so they are ready when first asked for
        public void AsyncLoadDefs()
        {
            if (_adventureMap == null)
            {
                Game.LoadResAsync(adventureMapPath, loaded => { if (_adventureMap == null) _adventureMap = loaded as MapNodesDef; });
            }
            if (_monsterDefs == null)
            {
                Game.LoadResAsync(monsterDefsPath, loaded => { if (_monsterDefs == null) _monsterDefs = loaded as MonsterDefs; });
            }
            if (_autoModeDef == null)
            {
                Game.LoadResAsync(autoModeDefPath, loaded => { if (_autoModeDef == null) _autoModeDef = loaded as AutoModeDef; });
            }
        }

        #endregion

        #region Prefabs and assets

        [Header("Prefabs")]
        public Player playerPrefab;
        public DisplayPlayer displayPlayer;
        public Camera displayCameraMonster;
        public SpecialAttack specialAttackPrefab;
        public EnviroParticle enviroParticlePrefab;
        public UICmpPrefabs uiCmpPrefabs;

        [Header("Atlases and materials")]
        public UIAtlas uiAtlas;
        public UIAtlas miscAtlas;
        public UIAtlas iapAtlas;
        public Material tinySprite;
        public Material spritePaletized;
        public PaletteRefs paletteRefs;

        [Header("UI")]
        public UISettings uiSettings;
        public Curves curves;
        public TapFX tapFX;
        public UITinyAnimClips uiTinyAnimClips;
        public QuestCompleteParams questCompleteParams;
        public DungeonNameParams dungeonNameParams;
        public UITinyAnimClip genericChestClip;
        public UITinyAnimClip basicChestClip;
        public UITinyAnimClip magicChestClip;
        public UITinyAnimClip rareChestClip;
        public UITinyAnimClip mythicChestClip;
        public UITinyAnimClip legendaryChestClip;
        public UITinyAnimClip freeChestClip;
        public TinySprite.HighlightArgs onShowHighlight;
        public TinySprite.HighlightArgs onQuickShowHighlight;
        public TinySprite.HighlightArgs playClickHighlight;
        public TinySprite.HighlightArgs onActivateHighlight;
        public Color facebookBlue;
        public Color twitterCyan;
        public int maxMiniCoins = 10;
        public int tapsToBreakHUDWeb = 3;
        public int actionPromptLevelLimit;

        #endregion

        #region Defs

        [Header("Defs")]
        public AnimPaletteDefs animPaletteDefs;
        public BattleEffectDefs battleEffectDefs;
        public ProjectileDefs projectileDefs;
        public EnemyProjectileDefs enemyProjectileDefs;
        public GenEffectDefs genericEffectDefs;
        public SpecialAttackDefs specialAttackDefs;
        public SuperAbilityDefs superAbilityDefs;
        public DropletDefs dropletDefs;
        public BreakableDefs breakableDefs;
        public ObstacleDefs obstacleDefs;
        public PickupDefs pickupDefs;
        public MerchantDefs merchantDefs;
        public MerchantVisuals merchantVisuals;
        public TrunkDefs trunkDefs;
        public SwitchDefs switchDefs;
        public TriggerDefs triggerDefs;
        public WarpPortalDefs warpPortalDefs;
        public AreaSignDefs areaSignDefs;
        public GameModeChoiceSignDefs gameModeChoiceSignDefs;
        public EmberprintDefs emberprintDefs;
        public BossHelperDefs bossHelperDefs;
        public CharDefs charDefs;
        public CutSceneData cutSceneData;
        public DashTownDef dashTownDef;
        public SummonSequenceData summonSequenceData;
        public DamageNumberData damageNumberData;
        public CreditsData creditsData;
        public FishingBehaviorData fishingBehavior;
        public ArcheryDefs archeryDefs;
        public MinecartMadnessDefs minecartMadnessDefs;
        public ASTARSettings astarSettings;
        public AudioData audioData;
        public GhostSwordArgs ghostSwordSettings;
        public GhoulArgs ghoulSettings;
        public GearPerkTimers gearPerkTimers;
        public LuckData luckData;
        public List<ProjectileChance> randomProjectiles = new List<ProjectileChance>();

        #endregion

        #region Player

        [Header("Player")]
        public float strengthFactor;
        public float strengthMaxAttributeAmount;
        public float strengthConstantModifier;
        public float strengthConstantModifierCapMaxPoints;
        public float dexAttackSpeedFactor;
        public float dexMaxAttributeAmount;
        public float agilityDodgeFactor;
        public float agilityMaxAttributeAmount;
        public float intelligenceSuperChargeFactor;
        public float intelligenceMaxAttributeAmount;
        public float abilityAttributeProjectileFactor;
        public float abilityAttributeStatusEffectFactor;
        public float abilityAttributeBattleEffectFactor;
        public float skillClassLevelAttributeEffectMultiplier = 1f;
        public int potionCapacity;
        public float minReviveHealth;
        public float reviveRefillTime = 1f;
        public float blockCooldownTime;
        public float blockBreakDamageMult = 1f;
        public float laneChangeDodgeIncrease;
        public float minLaneSwapDist;
        public float maxLaneSwapDist;
        public float knockBackCutoffY;
        public AnimationCurve jumpingAnimationCurvePlayer;
        public Vector2 parasiteStickOffset;
        public Vector2 parasiteStickSize;
        public float chargeSoundPitchDelta;
        public float boomerangPickupDistance;
        public float monsterSlowdownTick;
        public float anticipationSkillTimer;
        public float mindSurgeSkillTimer;
        public float pyromaniacPerkTimer;
        public int maxLegendaryEquipment;
        public float bossKillPlayerCheerTime;
        public float bossFanFairPlayingTime;

        #endregion

        #region Input

        [Header("Input")]
        public float holdTimeToActThreshold;
        public float classicHoldTimeToActThreshold;
        public float classicHoldTimeToMoveThreshold;
        public float absoluteMoveHoldThreshold;
        public float absoluteMargin;
        public float inputBlockTime;
        public float dragToMoveDistance;

        #endregion

        #region Camera

        [Header("Camera")]
        public float followDist;
        public float followCenterDist;
        public float xSmoothingMod;
        public float cameraPanSpeed;
        public AnimationCurve panCurve;
        public float cameraDragPanForce;
        public float cameraDragPanDec;

        #endregion

        #region World and monsters

        [Header("World")]
        public float PathSpeedModifier;
        public float StairSpeedModifier;
        public float WaterSpeedModifier;
        public float ceilingFadeTime;
        public float gameModeChoiceStoppingDist;
        public float pigeonMoveSpeed;
        public int skullsPerPlayerLvl = 1;

        [Header("Monsters")]
        public int loopMonsterLevelIncrement;
        public MonsterStateDef suprisedRunawayStateDef;
        public float monsterCatchupDistance;
        public float collisionCorrectionAmount;
        public int MonsterLevelLootDropThreshold;
        public ScreenSplatterSettings screenSplatterSettings;
        public int lootIncreaseEndLevel;
        public float lootIncreasePercent;

        #endregion
    }
}
