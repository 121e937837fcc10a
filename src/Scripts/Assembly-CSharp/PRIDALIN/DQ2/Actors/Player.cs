/*
 * Holds the player actor's component references, tuning constants, per-run state and events, and
 * wires them together once per instance. Awake fills each child component reference from a
 * dictionary of the object's components, sets up the body palette material, hooks the body
 * animator's frame and finish callbacks, loads the character clips, and makes the run clip fall
 * back to a stunned, sleep or idle clip while the player stands still. It then builds a hidden
 * weapon collider child, initialises the three gear pieces before grouping them, syncs helmet and
 * armor animation to the body, and creates the ability, item and special-attack objects. The
 * read-only properties derive health and AP bands from cached ratios, body geometry from the body
 * sprite bounds, and outpost and lane status from the shared fields. OnEnable resets the visual
 * effects each time the object is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
    public partial class Player : Actor
    {
        #region field_serialized
#pragma warning disable 0649
		/// <summary>
		/// These references are filled in Awake, not by the inspector, so they are null until Awake
		/// has run; anything reading them earlier will get null.
		/// </summary>
		[NonSerialized] public CircleCollider2D Player_CircleCollider2D;
		[NonSerialized] public GearArmor Armor_GearArmor;
		[NonSerialized] public GearHelmet Helmet_GearHelmet;
		[NonSerialized] public GearWeapon Weapon_GearWeapon;
		[NonSerialized] public PaletteRenderer Body_PaletteRenderer;
		[NonSerialized] public PaletteRenderer Armor_PaletteRenderer;
		[NonSerialized] public PaletteRenderer Helmet_PaletteRenderer;
		[NonSerialized] public PaletteRenderer Weapon_PaletteRenderer;
		[NonSerialized] public PaletteRenderer FootEffectBG_PaletteRenderer;
		[NonSerialized] public PaletteRenderer FootEffectFG_PaletteRenderer;
		/// <summary>
		/// A reference of the class's own type, filled in Awake in the same way as the other
		/// component references.
		/// </summary>
		[NonSerialized] public Player Player_Player;
		[NonSerialized] public SpriteRenderer Body_SpriteRenderer;
		[NonSerialized] public SpriteRenderer Shadow_SpriteRenderer;
		[NonSerialized] public SpriteRenderer Armor_SpriteRenderer;
		[NonSerialized] public SpriteRenderer Helmet_SpriteRenderer;
		[NonSerialized] public SpriteRenderer Weapon_SpriteRenderer;
		[NonSerialized] public SpriteRenderer Super_SpriteRenderer;
		[NonSerialized] public SpriteRenderer FootEffectBG_SpriteRenderer;
		[NonSerialized] public SpriteRenderer FootEffectFG_SpriteRenderer;
		[NonSerialized] public TinyAnimator Body_TinyAnimator;
		[NonSerialized] public TinyAnimator Armor_TinyAnimator;
		[NonSerialized] public TinyAnimator Helmet_TinyAnimator;
		[NonSerialized] public TinyAnimator Weapon_TinyAnimator;
		[NonSerialized] public TinyAnimator Super_TinyAnimator;
		[NonSerialized] public TinyAnimator FootEffectBG_TinyAnimator;
		[NonSerialized] public TinyAnimator FootEffectFG_TinyAnimator;
		[NonSerialized] public Transform Player_T;
		[NonSerialized] public Transform Body_T;
		[NonSerialized] public Transform Shadow_T;
		[NonSerialized] public Transform Armor_T;
		[NonSerialized] public Transform Helmet_T;
		[NonSerialized] public Transform Weapon_T;
		[NonSerialized] public Transform Super_T;
		[NonSerialized] public Transform FootEffectBG_T;
		[NonSerialized] public Transform FootEffectFG_T;
#pragma warning restore 0649
		#endregion

		#region field
		/// <summary>
		/// Guard and position fields start here; the three world positions are kept separately for
		/// the left, center and right lanes.
		/// </summary>
		public bool inStopWalkingCR;
		public Vector3 guardPosOffset = new Vector3(0f, -0.1f, 0f);
        public Vector3 leftWorldPos;
        public Vector3 centerWorldPos;
        public Vector3 rightWorldPos;
		/// <summary>
		/// Animation clip names. Run and Idle are looked up by these exact strings in the body
		/// animator's clip table in Awake, so a name that differs from the loaded clip key silently
		/// disables the fallback set up there.
		/// </summary>
		public const string ANIM_FrontIdle = "FrontIdle";
		public const string ANIM_Idle = "Idle";
		public const string ANIM_Attack = "Attack";
		public const string ANIM_Run = "Run";
		public const string ANIM_Thrust = "Thrust";
		public const string ANIM_UseAbility = "UseAbility";
		public const string ANIM_ground_strike = "ground_strike";
		public const string ANIM_enchant = "enchant";
		public const string ANIM_attack_2 = "attack_2";
		public const string ANIM_death = "death";
		public const string ANIM_move_lanes = "move_lanes";
		public const string ANIM_move_lanes_2 = "move_lanes_2";
		public const string ANIM_guard = "guard";
		public const string ANIM_virtue_strike = "virtue_strike";
		public const string ANIM_slash = "slash";
		public const string ANIM_bomb_barrage = "bomb_barrage";
		public const string ANIM_rearm = "rearm";
		public const string ANIM_field_medic = "field_medic";
		public const string ANIM_shadow_veil = "shadow_veil";
		public const string ANIM_gut_shot = "gut_shot";
		public const string ANIM_poison_tipped = "poison_tipped";
		public const string ANIM_pierce_strike = "pierce_strike";
		public const string ANIM_shadow_touch = "shadow_touch";
		public const string ANIM_eviscerate = "eviscerate";
		public const string ANIM_shadow_strike = "shadow_strike";
		public const string ANIM_blade_shot = "blade_shot";
		public const string ANIM_shadow_knives = "shadow_knives";
		public const string ANIM_super_burst = "super_burst";
		public const string ANIM_loading_dance = "loading_dance";
		public const string ANIM_fireball = "fireball";
		public const string ANIM_dodge = "dodge";
		public const string ANIM_rogue_super_intro = "rogue_super_intro";
		public const string ANIM_warrior_super_intro = "warrior_super_intro";
		public const string ANIM_adventurer_super_intro = "adventurer_super_intro";
		public const string ANIM_mage_super_intro = "mage_super_intro";
		public const string ANIM_generic_casting = "generic_casting";
		public const string ANIM_stomp = "stomp";
		public const string ANIM_mighty_swing = "mighty_swing";
		public const string ANIM_mage_ability_life = "mage_ability_life";
		public const string ANIM_mage_ability_lunar = "mage_ability_lunar";
		public const string ANIM_mage_ability_fireball = "mage_ability_fireball";
		public const string ANIM_mage_ability_icenova = "mage_ability_icenova";
		public const string ANIM_mage_ability_lightning = "mage_ability_lightning";
		public const string ANIM_mage_ability_flamewave = "mage_ability_flamewave";
		public const string ANIM_mage_ability_chainlightning = "mage_ability_chainlightning";
		public const string ANIM_mage_ability_quake = "mage_ability_quake";
		public const string ANIM_mage_ability_blackhole = "mage_ability_blackhole";
		public const string ANIM_mage_ability_meteor = "mage_ability_meteor";
		public const string ANIM_mage_ability_barrier = "mage_ability_barrier";
		public const string ANIM_mage_ability_cure = "mage_ability_cure";
		public const string ANIM_mage_ability_remedy = "mage_ability_remedy";
		public const string ANIM_mage_ability_frostarmor = "mage_ability_frostarmor";
		public const string ANIM_mage_ability_regen = "mage_ability_regen";
		public const string ANIM_mage_ability_manashield = "mage_ability_manashield";
		public const string ANIM_cheer = "cheer";
		public const string ANIM_class_change = "class_change";
		public const string ANIM_tool_book = "tool_book";
		public const string ANIM_tool_boomerang = "tool_boomerang";
		public const string ANIM_tool_bow = "tool_bow";
		public const string ANIM_tool_urn = "tool_urn";
		public const string ANIM_tool_hammer = "tool_hammer";
		public const string ANIM_weapon_special = "weapon_special";
		public const string ANIM_SideIdle = "SideIdle";
		public const string ANIM_deathLaunch = "deathLaunch";
		public const string ANIM_item_cheer_start = "item_cheer_start";
		public const string ANIM_item_cheer_end = "item_cheer_end";
		public const string ANIM_item_throw = "item_throw";
		public const string ANIM_item_use = "item_use";
		public const string ANIM_tutorial_merge = "tutorial_merge";
		public const string ANIM_bow_shoot_hold = "bow_shoot_hold";
		public const string ANIM_bow_shoot_release = "bow_shoot_release";
		public const string ANIM_bow_start = "bow_start";
		public const string ANIM_stunned = "stunned";
		public const string ANIM_sleep = "sleep";
		/// <summary>
		/// Local Y offsets for the shadow: 0.15 in the normal pose and 0.41 in the death pose.
		/// </summary>
		public const float SHADOW_DEFAULT_LOCAL_Y = 0.15f;
		public const float SHADOW_DEATH_LOCAL_Y = 0.41f;
		private const float KNOCKBACK_DISTANCE = 0.1f;
		private const float DAMAGE_FLASH_TIME = 0.1f;
		private const float USE_ITEM_OR_ABILITY_FLASH_TIME = 0.1f;
		/// <summary>
		/// Flash colors are RGBA offsets in a Vector4 with alpha left at 0; damage adds only red
		/// (0.5), while ability use and target highlight add 0.5 to each color channel.
		/// </summary>
		private Vector4 DAMAGE_FLASH_COLOR = new Vector4(0.5f, 0f, 0f, 0f);
		private Vector4 USE_ITEM_OR_ABILITY_FLASH_COLOR = new Vector4(0.5f, 0.5f, 0.5f, 0f);
		private Vector4 TARGET_HIGHLIGHT_COLOR = new Vector4(0.5f, 0.5f, 0.5f, 0f);
		private float _targetTimer;
		private bool _showTargetHighlight;
		/// <summary>
		/// Critical hits default to 1.5 times normal damage, so a 10-damage hit becomes 15.
		/// </summary>
		private const float DEFAULT_CRITICAL_DAMAGE = 1.5f;
		[NonSerialized] protected BattleAbility _currentAbility;
		[NonSerialized] protected BattleAbility[] _abilities;
		[NonSerialized] public BattleTool battleTool;
		[NonSerialized] public BattleSuperAbility superAbility;
		/// <summary>
		/// Maps a regular body clip name to the name used by the super animator; only the five
		/// entries added in Awake exist.
		/// </summary>
		[NonSerialized] protected Dictionary<string, string> _regularAnimationToSuperAnimationMap;
		[NonSerialized] protected BattleItem[] _battleItems;
		private Dictionary<int, ItemIdCountPair> _usedItems;
		private object currentGear;

        /// <summary>
        /// Lookup tables grouping equipped gear and skill instances by the attribute they affect;
        /// both start empty.
        /// </summary>
        private Dictionary<Attrib, List<GearInstance>> _attribToGearMap = new Dictionary<Attrib, List<GearInstance>>();
        private Dictionary<Attrib, List<SkillInst>> _attribToSkillMap = new Dictionary<Attrib, List<SkillInst>>();

        private Gear[] _allGear;

		public Attributes attributes;
		public PlayerDisplayData playerVisual;

		public PlayerState state;

        private CharacterClass _characterClass;
		public Tile currentGroundTile;
		public Tile currentObjectTile;
		public Tile currentCeilingTile;
		public Tile currentOverTile;
        public Tile currentStatusEffectTile;

        private GameObject _weaponGameObject;
        private BoxCollider2D _weaponBoxCollider;
        private WeaponColliderFrame[] _weaponColliderFrames;

		/// <summary>
		/// Callback and hit table used while the weapon collider is active; the dictionary is keyed
		/// by int, one entry per monster.
		/// </summary>
		private Func<Monster, bool> _weaponCollisionCallback;
        private Dictionary<int, Monster> _hitMonsters;

        private int _currentWeaponFrame;
		private bool _isNormalAttack;

        private bool _weaponFlip;

        public string currentIdleAnimName;

        private WeaponColliderData _weaponColliderData;

		public Coroutine currentHopCR;
		/// <summary>
		/// Running totals that let gear or skills grant AP per 25 m and shield per 100 m travelled;
		/// all start at zero.
		/// </summary>
		public float apGainEvery25m = 0.0f;
		public float shieldGainEvery100m = 0.0f;
		public float currentShield = 0.0f;
		public float maxShield = 0.0f;
		public MapSection onSection;
        public float distanceOnSection = 0.0f;

		/// <summary>
		/// Player events. Subscribers are attached externally, except OnFinishLaneSwap, which Awake
		/// hooks to SwappedLaneComplete.
		/// </summary>
		public event Action<MapNodeDef> OnOutpostArrival;
		public event Action<bool> OnOutpostAtCenter;
		public event Action OnOutpostLeave;
		public event Action OnAreaSplitLeave;
		public event Action OnWarpZoneLeave;
		public event Action OnAreaSplitArrival;
		public event Action OnWarpZoneArrival;
		public event Action OnNoiseMade;
		public event Action OnFinishLaneSwap;
		public event Action OnBossArrival;
        public event Action OnDeath;
        public event Action OnRevive;
        public event Action<Bounds> OnFallInHole;
        public event Action<MapNodeDef, MapNodeDef> OnEnterNewNode;
        public event Action<Obstacle> OnCollisionObstacle;
		public event Action<Pickup> OnPickupCollected;
		public event Action<Breakable> OnCollisionBreakable;
		/// <summary>
		/// A multicast Predicate returns only the last subscriber's result, so with several
		/// handlers the earlier answers are discarded.
		/// </summary>
		public event Predicate<Monster> OnMonsterAttackAttempt;
		public event Action onPlayerInput;
		public event Action<MapAreaDef> OnNewAreaEntered;

        #region skill
        /// <summary>
        /// Distance step in metres for the restoration skill, matching the 25 m used by
        /// apGainEvery25m; the ticker below accumulates distance toward it.
        /// </summary>
        private const float RESTORATION_SKILL_DISTANCE = 25f;
		private float _restorationSkillDistanceTicker = 0f;
		private float _perkDistanceUnlockTicker = 0f;
		/// <summary>
		/// Mind Surge counts casts up to 2 and Chain Cast counts repeats up to 3; the chain-cast
		/// last ability id is initialised to -1.
		/// </summary>
		private const int MIND_SURGE_SKILL_CAST_COUNT = 2;
		private float _mindSurgeSkillTimer = 0f;
		private int _mindSurgeSkillCastCounter = 0;
		private const int CHAIN_CAST_SKILL_CAST_AMOUNT = 3;
		private int _chainCastSkillLastAbilityDefId = -1;
		private int _chainCastSkillCastAmount = 0;
        #endregion

        #region perk timer
		/// <summary>
		/// Per-perk timers and counters; each holds its own state so perks can run at the same
		/// time.
		/// </summary>
		private float _currentPyromaniacTimer = 0.0f;
		private BattleAbility _currentPyromaniacAbility;
        private float _anticipationTimer;
        public float lastDitchTimer = 0.0f;
		private float _lastBreathTimer = 0.0f;
		private float _safetyMeasuresTimer = 0.0f;
        private float _terrorVeilTimer = 0f;
        private float _spectralRaimentTimer;
        private float _endlessStrikesTimer = 0.0f;
        private float _nobleCrownTimer;
        private int _omniHelmHitCounter;
        private float _staticShockAttackTimer;
        private int _staticShockAttackCounter;
        private float _brillianceMantleTimer;
        private float _theEndTimer;
        private float _quakeOnAttackTimer;
        public float theAbsoluteEffectTimer;
        private float _nobleBulwarkEffectTimer;
        private int _thunderPlateHitCounter;
        private float _solarFlareAttackTimer;
        private float _sovereignMailTimer;
        private float _azureTimer;
        private float _nightmaresEmbraceTimer;
        public float jumpHeight;

        /// <summary>
        /// Effect handles kept so the crown, dark-vigil and guard visuals can be reused or removed
        /// later.
        /// </summary>
        private GenEffect _nobleCrownEffect;
        private GenEffect _nobleCrownShieldEffect;
        private GenEffect _darkVigilHitEffect;
        private GenEffect _guard;
        private GenEffect _guardLoop;
        private GenEffect _guardDisappear;

        public GenEffect bow;
        public OrbitingArmor frostArmor;
        public OrbitingArmor radianceArmor;
        public OrbitingArmor bladeArmor;
        public OrbitingArmor flameArmor;
        #endregion
        #region lane
		/// <summary>
		/// Lane swaps take 0.15 seconds; currentLane is the lane occupied now and _targetLane the
		/// lane being moved to.
		/// </summary>
		public const float LANE_TRANSITION_TIME = 0.15f;
		public LanePosition currentLane;
		private LanePosition _targetLane;
		private float _currentLaneTransitionTime;
		public bool laneSwappingDisabled = false;
		public bool airborne = false;
		public float currentJumpHeightMax;
		public float currentJumpAirTimeMax;
		public float currentJumpAirTime;
		public float currentJumpHoldTime;
		/// <summary>
		/// When set, these delegates replace the default lane-swap and switching-lanes checks;
		/// IsSwitchingLanes below uses CustomIsSwitchingLanes instead of the state whenever it is
		/// non-null.
		/// </summary>
		public Func<bool> CustomLaneSwapRight;
		public Func<bool> CustomLaneSwapLeft;
		public Func<bool> CustomIsSwitchingLanes;

        private float _BombOnDodgeProcTimer = 0;
        private float _blockCooldownTime;
		private float _blockActiveTime;
		public float currentMonsterSlowTick;

		public float mysteryChestSpawnTimer;
        #endregion

		#region death
        /// <summary>
        /// Death uses a 1 second wait and a deceleration of -4 for the slowdown.
        /// </summary>
        private float _deathWaitTime;
        private const float DEATH_WAIT_TIME = 1f;
        private const float DEATH_DECCELERATION = -4f;
        #endregion

        #region running
        /// <summary>
        /// Acceleration is 1 normally and 2 in the tutorial; GetAcceleration returns the tutorial
        /// value ahead of the attribute value.
        /// </summary>
        private const float NORMAL_ACCELERATION = 1f;
        private const float TUTORIAL_ACCELERATION = 2f;
        private const float GUARD_OFFSET = 0.15f;
        public float currentAcceleration = NORMAL_ACCELERATION;
        #endregion

        #region attack
        /// <summary>
        /// Constant of 5 paired with trueAttackCounter, which counts the player's attacks.
        /// </summary>
        public const int TRUE_ATTACK_COUNT = 5;
		public int trueAttackCounter;
		public bool withinBossRangeBoss;
		public bool encounteredAndFacingBoss;
        #endregion

        #region move speed
		/// <summary>
		/// maxPlayerSpeed is static, so every Player instance shares one value;
		/// CurrentRunSpeedAnimationMult divides by it.
		/// </summary>
		public static float maxPlayerSpeed;
		public float walkVelocity;
		public float finalVelocity;
        #endregion

        /// <summary>
        /// Sort orders place the background effect (-3) lowest, then the weapon (-2) and sword
        /// overlay (-1) behind the body (1), with armor (2), helmet (3) and the foreground effect
        /// (5) above it.
        /// </summary>
        public const int WEAPON_SORT_ORDER = -2;
		public const int BODY_SORT_ORDER = 1;
		public const int ARMOR_SORT_ORDER = 2;
		public const int HELMET_SORT_ORDER = 3;
		public const int EFFECT_FG_SORT_ORDER = 5;
		public const int EFFECT_BG_SORT_ORDER = -3;
		public const int EFFECT_SWORD_OVERLAY_SORT_ORDER = -1;
		/// <summary>
		/// Large negative offset applied to the sort order on death so the dead player draws under
		/// other sprites.
		/// </summary>
		private const int DEAD_ORDER_OFFSET = -3000;
        [NonSerialized] public int playerSortOrder = 0;
        /// <summary>
        /// Health and AP bands: a ratio at or below 0.35 counts as low, and at or below 0.2 as
        /// critical.
        /// </summary>
        public const float LOW_RATIO = 0.35f;
		public const float CRITICAL_RATIO = 0.2f;

		#region footstep
		/// <summary>
		/// Footstep state: which foot stepped last and the distance counters that space smoke puffs
		/// and footstep spawns.
		/// </summary>
		private bool leftFoot;
		private float curSmokePuffDist = 0f;
		public float nextSpawnDist = 0f;
		public FootstepEffect footStepEffect;
		public FootStepType footStepType;
		public int footStepVariant = 0;
		public bool playFootStepSFX;
        #endregion
		private float _flashTimer;
        private float _lastMoveSpeed;
        private bool _isDoubleStriking;
		private int _tripleStrikeSwingsLeft;
        public bool leavingOutpost = false;
		public bool reachedOutpostCenter = false;
		public float outpostCenteredDelay = 0;
        #region skill_inst_hold
		public float gainAPOn25HPLossTicker = 0f;
		public int freeRevivesUsed;
		/// <summary>
		/// Revive-related timers; Guardian Angel uses 180 seconds and Not Yet 120 seconds.
		/// </summary>
		public const float GAURDIAN_ANGEL_TIME  = 180f;
		public const float NOT_YET_TIME = 120f;
		public float gaurdianAngelTimer = 0f;
		public float notYetTimer = 0f;
        public SpecialAttack specialAttack;
        #endregion
        public BattleAbility_38 eviscerateAbility;
		private float _critChanceIncreaseOnDodge;
        public float gearDropTicker = 0;
        public bool _notDamagedDuringBoss;
		public int weaponSwingId = 0;
		public bool isSleeping;
		public bool isStunned;
		public bool isSleepingOrStunned;
	#endregion

		#region property_private
        /// <summary>
        /// Cached ratios read by the health and AP band properties; they must be kept up to date
        /// elsewhere for those properties to be current.
        /// </summary>
        private float _sceneStoppingForce = 0;
        private float _hpRatio;
        private float _apRatio;
        #endregion

		#region property_public
        [NonSerialized] public MapAreaDef currentArea;
        private CharacterClassInst _classInst;
		private bool _debugNoDamage;
		private bool _invincible;
        public TinySprite tinySpriteBody;
        public TinySprite tinySpriteHelmet;
        public TinySprite tinySpriteArmor;
        public TinySprite tinySpriteWeapon;
        public GhostSword ghostSword;
        public Ghoul ghoul;
        public bool inReviveSequence;
        public List<GearInstance> equippedGear = new List<GearInstance>();
        public List<Parasite> parasites = new List<Parasite>();

        /// <summary>
        /// With _hpRatio at 0.3 the player is low but not critical; at 0.2 both isLowHealth and
        /// isCriticalHealth are true, since both use &lt;=.
        /// </summary>
        public bool isLowHealth { get { return _hpRatio <= LOW_RATIO; } }
        public bool isLowAP { get { return _apRatio <= LOW_RATIO; } }
        public bool isCriticalHealth { get { return _hpRatio <= CRITICAL_RATIO; } }
		public bool isCriticalAP { get { return _apRatio <= CRITICAL_RATIO; } }
		/// <summary>
		/// Full means a ratio of 1 or more, so a ratio pushed above 1 still counts as full.
		/// </summary>
		public bool isFullHealth { get { return _hpRatio >= 1; } }
		public bool isFullAP { get { return _apRatio >= 1; } }
        public bool DebugNoDamage { get { return _debugNoDamage; } set { _debugNoDamage = value; } }
		/// <summary>
		/// True if either the invulnerable status effect is present or the flag is set; the setter
		/// changes only the flag, so setting false does not remove the status effect.
		/// </summary>
		public bool Invincible { get { return HasStatusEffect(StatusEffectType.Invulnverable) || _invincible; } set { _invincible = value; } }

        /// <summary>
        /// Head and neck positions are the transform position raised by the full or half height of
        /// the body sprite bounds.
        /// </summary>
        public Vector2 HeadPos { get { return new Vector2(transform.position.x, transform.position.y + Height); } }
        public Vector2 NeckPos { get { return new Vector2(transform.position.x, transform.position.y + HalfHeight); } }
        /// <summary>
        /// Center comes from the body renderer's world bounds, so it moves with the current
        /// animation frame's sprite.
        /// </summary>
        public Vector2 CenterPos { get { return Body_SpriteRenderer.bounds.center; } }
        /// <summary>
        /// Collider center is the transform position plus the circle collider's offset.
        /// </summary>
        public Vector2 ColliderCenter { get { return transform.position.AddOffset(Player_CircleCollider2D.offset); } }

        /// <summary>
        /// Size properties come from the body sprite bounds and change with each animation frame.
        /// </summary>
        public float Height { get { return Body_SpriteRenderer.bounds.size.y; } }
        public float HalfHeight { get { return Body_SpriteRenderer.bounds.extents.y; } }
        public float Width { get { return Body_SpriteRenderer.bounds.size.x; } }
        public float HalfWidth { get { return Body_SpriteRenderer.bounds.extents.x; } }

        /// <summary>
        /// Knockback limit is the camera world bounds' bottom edge raised by a configured cutoff.
        /// </summary>
        public float KnockBackCutoffY { get { return CameraController.worldBounds.min.y + Game.Def.knockBackCutoffY; } }

        /// <summary>
        /// Both checks return false when the player is on no section; InOutpost requires the
        /// current node to be an outpost, while OnSpecialNode accepts any node that is not Normal.
        /// </summary>
        public bool InOutpost { get { return onSection != null && onSection.currentNode.nodeType == MapNodeType.Outpost; } }
        public bool OnSpecialNode { get { return onSection != null && onSection.currentNode.nodeType != MapNodeType.Normal; } }

		/// <summary>
		/// A special attack can start only off special nodes, with no special active or just
		/// stopped, no super active, and the state either Normal or SwitchingLanes.
		/// </summary>
		public bool CanStartSpecial { get { return !OnSpecialNode && !specialAttack.active && !specialAttack.stoppedSpecial && IsSuperNotActive() && (state == PlayerState.Normal || state == PlayerState.SwitchingLanes); } }

		/// <summary>
		/// WeaponEnabled reads activeInHierarchy and has no null check, so it needs the collider
		/// object from Awake; IsAttacking checks null and reads activeSelf, ignoring the parents'
		/// active state.
		/// </summary>
		public bool WeaponEnabled { get { return _weaponGameObject.activeInHierarchy; } }
	    /// <summary>
	    /// Ground contact uses the 0.2 CRITICAL_RATIO as the height threshold: a jump height of 0.2
	    /// or less counts as on the ground.
	    /// </summary>
	    public bool OnGround { get { return jumpHeight <= CRITICAL_RATIO; } }
		public bool IsAttacking { get { return _weaponGameObject != null && _weaponGameObject.activeSelf; } }
		public bool IsCharging { get { return specialAttack != null && specialAttack.active; } }
		public bool IsBlocking { get { return state == PlayerState.Block; } }
		/// <summary>
		/// With finalVelocity 3 and maxPlayerSpeed 6 the multiplier is 0.5; if maxPlayerSpeed is 0
		/// the float division yields infinity or NaN.
		/// </summary>
		public float CurrentRunSpeedAnimationMult { get { return finalVelocity / maxPlayerSpeed; } }
		public bool IsSwitchingLanes { get {
				bool val;
				// A custom check, when assigned, replaces the state comparison entirely.
				if(CustomIsSwitchingLanes != null) {
					val = CustomIsSwitchingLanes.Invoke();
				} else {
					val = state == PlayerState.SwitchingLanes;
				}

				return val;
			} }
		public float Radius {
			get {
				float val = 0f;
				// Unity's object-to-bool conversion is false for a missing or destroyed collider,
				// so the radius falls back to 0.
				if(Player_CircleCollider2D) {
					val = Player_CircleCollider2D.radius;
				}

				return val;
			}
		}
		#endregion

		public float GetAcceleration()
		{
			// Tutorial acceleration is the fixed value 2; outside the tutorial the Acceleration
			// attribute is used.
			return Game.inTutorial ? TUTORIAL_ACCELERATION : GetAttributeValue(Attrib.Acceleration);
		}

		private void Awake()
		{
			Dictionary<string, Component> iFPlayer;
			// Gathers the object's components into a dictionary that every SetField call below
			// reads from.
			InstaFinderUtils.DicAll( gameObject, out iFPlayer );

			// The second argument repeats each field's name; keep the string and the field in step
			// when renaming.
			Player_CircleCollider2D = InstaFinderUtils.SetField<CircleCollider2D>( "Player", "Player_CircleCollider2D", iFPlayer );
			Armor_GearArmor = InstaFinderUtils.SetField<GearArmor>( "Player", "Armor_GearArmor", iFPlayer );
			Helmet_GearHelmet = InstaFinderUtils.SetField<GearHelmet>( "Player", "Helmet_GearHelmet", iFPlayer );
			Weapon_GearWeapon = InstaFinderUtils.SetField<GearWeapon>( "Player", "Weapon_GearWeapon", iFPlayer );
			Body_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>( "Player", "Body_PaletteRenderer", iFPlayer );
			Armor_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>( "Player", "Armor_PaletteRenderer", iFPlayer );
			Helmet_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>( "Player", "Helmet_PaletteRenderer", iFPlayer );
			Weapon_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>( "Player", "Weapon_PaletteRenderer", iFPlayer );
			FootEffectBG_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>( "Player", "FootEffectBG_PaletteRenderer", iFPlayer );
			FootEffectFG_PaletteRenderer = InstaFinderUtils.SetField<PaletteRenderer>( "Player", "FootEffectFG_PaletteRenderer", iFPlayer );
			Player_Player = InstaFinderUtils.SetField<Player>( "Player", "Player_Player", iFPlayer );
			Body_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>( "Player", "Body_SpriteRenderer", iFPlayer );
			Shadow_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>( "Player", "Shadow_SpriteRenderer", iFPlayer );
			Armor_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>( "Player", "Armor_SpriteRenderer", iFPlayer );
			Helmet_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>( "Player", "Helmet_SpriteRenderer", iFPlayer );
			Weapon_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>( "Player", "Weapon_SpriteRenderer", iFPlayer );
			Super_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>( "Player", "Super_SpriteRenderer", iFPlayer );
			FootEffectBG_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>( "Player", "FootEffectBG_SpriteRenderer", iFPlayer );
			FootEffectFG_SpriteRenderer = InstaFinderUtils.SetField<SpriteRenderer>( "Player", "FootEffectFG_SpriteRenderer", iFPlayer );
			Body_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>( "Player", "Body_TinyAnimator", iFPlayer );
			Armor_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>( "Player", "Armor_TinyAnimator", iFPlayer );
			Helmet_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>( "Player", "Helmet_TinyAnimator", iFPlayer );
			Weapon_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>( "Player", "Weapon_TinyAnimator", iFPlayer );
			Super_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>( "Player", "Super_TinyAnimator", iFPlayer );
			FootEffectBG_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>( "Player", "FootEffectBG_TinyAnimator", iFPlayer );
			FootEffectFG_TinyAnimator = InstaFinderUtils.SetField<TinyAnimator>( "Player", "FootEffectFG_TinyAnimator", iFPlayer );
			Player_T = InstaFinderUtils.SetField<Transform>( "Player", "Player_T", iFPlayer );
			Body_T = InstaFinderUtils.SetField<Transform>( "Player", "Body_T", iFPlayer );
			Shadow_T = InstaFinderUtils.SetField<Transform>( "Player", "Shadow_T", iFPlayer );
			Armor_T = InstaFinderUtils.SetField<Transform>( "Player", "Armor_T", iFPlayer );
			Helmet_T = InstaFinderUtils.SetField<Transform>( "Player", "Helmet_T", iFPlayer );
			Weapon_T = InstaFinderUtils.SetField<Transform>( "Player", "Weapon_T", iFPlayer );
			Super_T = InstaFinderUtils.SetField<Transform>( "Player", "Super_T", iFPlayer );
			FootEffectBG_T = InstaFinderUtils.SetField<Transform>( "Player", "FootEffectBG_T", iFPlayer );
			FootEffectFG_T = InstaFinderUtils.SetField<Transform>( "Player", "FootEffectFG_T", iFPlayer );

			// Runs after the references are filled and before any code below uses the transform or
			// renderers.
			CacheTransform();
			
			InitializeStatusEffects();

			// The body renderer needs the paletized material and a palette sprite before the
			// palette renderer is initialised.
			Body_SpriteRenderer.sharedMaterial = MaterialCache.PaletizedMaterial;
			Body_PaletteRenderer.paletteSprite = Game.def.paletteRefs.GetPlayerPalette();
			Body_PaletteRenderer.Init();

			// Frame hooks are attached before the clips are cleared and reloaded, so they apply to
			// the player animation set loaded next.
			Body_TinyAnimator.onEnterFrame += OnAnimationEnterFrame;
            Body_TinyAnimator.onExitFrame += OnAnimationExitFrame;
            Body_TinyAnimator.ClearClips();
			TinyAnimator.AppendPlayerAnimations(Body_TinyAnimator, "character");

			TinyAnimationClip runClip, idleClip;
			// The fallback is installed only when both Run and Idle clips exist; the Idle clip
			// itself is never used here.
			if (Body_TinyAnimator.clips.TryGetValue(ANIM_Run, out runClip) && Body_TinyAnimator.clips.TryGetValue(ANIM_Idle, out idleClip))
			{
				// When velocity is zero or negative the run clip switches to another clip, and
				// stunned takes precedence over sleep, which takes precedence over the current
				// idle clip.
				runClip.alternateAnimationCheck = () => finalVelocity <= 0;
				runClip.alternateAnimation = () =>
				{
					if (isStunned)
					{
						return ANIM_stunned;
					}
					else if (isSleeping)
					{
						return ANIM_sleep;
					}
					else
					{
						return currentIdleAnimName;
					}
				};
			}

			// Finished-clip callbacks go to separate handlers for the body and the super animator.
			Body_TinyAnimator.onFinishedPlayingClip += OnFinishedAnimation;
			Super_TinyAnimator.onFinishedPlayingClip += OnSuperAnimationFinished;

            // The weapon collider lives on a child object that starts inactive; activating it is
            // what IsAttacking and WeaponEnabled report.
            _weaponGameObject = new GameObject("WeaponCollider");
            _weaponGameObject.tag = "playerWeapon";
            _weaponGameObject.transform.SetParent(transform);
            _weaponBoxCollider = _weaponGameObject.AddComponent<BoxCollider2D>();
            _weaponGameObject.SetActive(false);
            // Per-swing table of monsters already hit, keyed by int.
            _hitMonsters = new Dictionary<int, Monster>();

            // Each gear piece is initialised before SetGearArray groups them into _allGear.
            Armor_GearArmor.Init();
			Helmet_GearHelmet.Init();
			Weapon_GearWeapon.Init();

			Body_TinyAnimator.spriteSheet = SpriteSheetCache.GetCharacterSpriteSheet();

            SetGearArray(this, Armor_GearArmor, Helmet_GearHelmet, Weapon_GearWeapon, out _allGear);
			// Helmet and armor animators follow the body's frames; the weapon animator is not in
			// this sync list.
			Body_TinyAnimator.AddAnimatorsToSyncWith(new TinyAnimator[] { Helmet_TinyAnimator, Armor_TinyAnimator });

			// populate regular animation to super animation hashmap
			_regularAnimationToSuperAnimationMap = new Dictionary<string, string>();
			// Dictionary.Add throws on a duplicate key, so each regular clip name may appear only
			// once here.
			_regularAnimationToSuperAnimationMap.Add(ANIM_Idle, "ANIM_IDLE");
			_regularAnimationToSuperAnimationMap.Add(ANIM_move_lanes, "ANIM_LANE_SWAP_LEFT");
			_regularAnimationToSuperAnimationMap.Add(ANIM_move_lanes_2, "ANIM_LANE_SWAP_RIGHT");
			_regularAnimationToSuperAnimationMap.Add(ANIM_Run, "ANIM_RUN");
			_regularAnimationToSuperAnimationMap.Add(ANIM_dodge, "ANIM_DODGE");

			playerVisual = new PlayerDisplayData();

			// Four slots each for abilities and battle items, both created empty.
			_abilities = new BattleAbility[4];
			_battleItems = new BattleItem[4];
            _usedItems = new Dictionary<int, ItemIdCountPair>();

			OnFinishLaneSwap += SwappedLaneComplete;

			// The special attack is parented to the player keeping local coordinates, then raised
			// to a local Y of 0.5625.
			specialAttack = Instantiate(Game.Def.specialAttackPrefab, transform, false);
			specialAttack.SpecialAttack_T.localPosition = Vector3.zero.SetY (0.5625f);

			// One TinySprite per visual layer: body, armor, helmet and weapon.
			tinySpriteBody = new TinySprite();
            tinySpriteArmor = new TinySprite();
            tinySpriteHelmet = new TinySprite();
            tinySpriteWeapon = new TinySprite();
		}

		private void OnEnable()
		{
			// Unity calls OnEnable on every enable, including the first after Awake, so each
			// re-enable clears highlight, color offset and palette animation before the perk
			// buddies are spawned.
			UnhighlightTarget();
			ApplyColorOffset(Vector4.zero);
			StopPaletteAnim();
			SpawnInPerkBuddies();
		}
	}
}
