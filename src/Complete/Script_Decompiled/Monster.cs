using System;
using System.Collections;
using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;
using PRIDALIN;
using PRIDALIN.DQ2;

namespace CALNEVEL
{
    /// <summary>
    /// A pooled enemy driven by MonsterDef. Awake also runs in the editor, and SetMonsterAndLevel
    /// prepares each new life.
    /// </summary>
    [ExecuteInEditMode]
    public class Monster : Actor
    {
        public const int EFFECT_FG_SORT_ORDER_OFFSET = 1;
        public const int EFFECT_BG_SORT_ORDER_OFFSET = -1;
        public const float MONSTER_HEIGHT = 3f;
        [NonSerialized]
        public TinyAnimator tinyAnimator;
        [NonSerialized]
        public SpriteRenderer spriteRenderer;
        [NonSerialized]
        public PaletteRenderer paletteRenderer;
        [NonSerialized]
        public Transform spriteTransform;
        [NonSerialized]
        public CircleCollider2D circleCollider;
        [NonSerialized]
        public Transform hitEffectTransform;
        [NonSerialized]
        public Transform originTransform;
        [NonSerialized]
        public Transform headTransform;
        [NonSerialized]
        public Player targetPlayer;
        [NonSerialized]
        public int level;
        [NonSerialized]
        public int instanceId;
        [NonSerialized]
        public int spawnedAreaId;
        [NonSerialized]
        public HitCircles hitCircles;
        [NonSerialized]
        public bool disableRewards;
        private MonsterState _currentState;
        public MonsterStateAction lastStateAction;
        public BossHandler bossHandler;
        public MonsterDef monsterDef;
        public Attributes attributes;
        public MapSection currentSection;
        public Coroutine currentPathRoutine;
        public CreativeSpore.SuperTilemapEditor.Tile currentGroundTile;
        public CreativeSpore.SuperTilemapEditor.Tile currentCeilingTile;
        public CreativeSpore.SuperTilemapEditor.Tile currentObjectTile;
        public CreativeSpore.SuperTilemapEditor.Tile currentOverTile;
        public CmpHpBar hpBar;
        public CmpEnemyStatusEffectBar statusEffectBar;
        private float _shieldHp;
        private float _shieldDef;
        private float _shieldMDef;
        public bool onPath;
        private float _dt;
        private bool _isInAttackBounds;
        private bool _willDoDamageToPlayer;
        private bool _canMeleeAttack;
        private bool _canRangedAttack;
        private float _meleeAttackTimer;
        private float _wanderTimer;
        private float _abilityAttackTimer;
        private float _rangedAttackTimer;
        public MonsterAnimations anims;
        public MonsterAbilityData currentAbility;
        public int currentAbilityIndex;
        public bool diedFromCrit;
        public bool diedFromOneShot;
        public Monster master;
        public Vector2 currentBuddyOffset;
        public Monster[] companions;
        public float summonCooldown;
        private const float KNOCKBACK_DISTANCE = 0.1f;
        private const float DAMAGE_FLASH_TIME = 0.1f;
        private const float DEATH_FLASH_TIME = 0.2f;
        private float _damageFlashTime;
        private bool _holdFrameForDamage;
        private float _deathFlashTime;
        private bool _ftueGrunt;
        public bool appearing;
        private float _curTrailEmitTime;
        private float _curTrailEmitDelayTime;
        private float _currentAttackRadius;
        private Vector2 _currentAttackOffset;
        private StatusEffect _meleeStatusEffect1;
        private StatusEffect _meleeStatusEffect2;
        private int _currentMeleeAttackIndex;
        private DamageData _damageCausingDeath;
        public DamageData currentDamage;
        private GenEffect _chronoMasterEffect;
        public Bounds attackBounds;
        public bool invisible;
        public bool moveLeftAnimFlipOnX;
        private float _catchupBonusTimer;
        public bool innocent;
        public bool inSummonCycle;
        public bool inSpecial;
        public bool isPlayingInstantKOEffect;
        public bool positionContrained;
        public bool inSolarFlare;
        public bool inShadowSoldierTarget;
        public float specialCooldown;
        private bool _doingAction;
        public bool engageMentZoneActive;
        public bool applyingPlayerSlow;
        public float currentNormalSlow;
        public float currentTickSlow;
        public float currentMaxSlow;
        public float currentEngagementSlow;
        public float curRandSpeedOffset;
        public float curOnDamageSpeedBoost;
        public Bounds wanderBounds;
        public MonsterAIType currentAIType;
        private Vector2 optimalAttackPosition;
        private Vector2 optimalRangedPosition;
        public TinySprite tinySprite;
        private Vector3 target;
        public Vector3[] path;
        private int pathIndex;
        public float curAIupdateTime;
        public MonsterStateManager stateManager = new MonsterStateManager();
        public List<Monster> buddies = new List<Monster>();
        public List<Monster> genericMonsterCollection = new List<Monster>();
        private Vector4 DAMAGE_FLASH_COLOR = new Vector4(0.5f, 0f, 0f, 0f);
        private Vector4 DEATH_FLASH_COLOR = new Vector4(1f, 1f, 1f, 0f);
        private List<Force> incomingForces = new List<Force>();
        private static int _ftueGruntCount = 0;

        public event Action<DamageData> OnTakeDamage;

        public event Action OnBlockedPlayerAttack;

        public event Action<Monster> OnDeath;

        public event Action<bool> OnPathSuccess;

        public event Action OnStartedPath;

        public event Action OnFinishedPath;

        public MonsterState CurrentState
        {
            get
            {
                return this._currentState;
            }
        }

        /// <summary>
        /// Clearing always raises endedAction. Setting true is ignored once CurHP is zero or below,
        /// so a dead monster cannot start an action. Both events fire before the field changes, so
        /// handlers still see the old value.
        /// </summary>
        public bool DoingAction
        {
            get
            {
                return this._doingAction;
            }
            set
            {
                if (value != this._doingAction)
                {
                    if (!value)
                    {
                        if (this.endedAction != null)
                        {
                            this.endedAction();
                        }
                        this._doingAction = value;
                    }
                    else if (this.CurHP > 0f)
                    {
                        if (this.startedAction != null)
                        {
                            this.startedAction();
                        }
                        this._doingAction = value;
                    }
                }
            }
        }

        public event Action startedAction;

        public event Action endedAction;

        /// <summary>
        /// Position is the origin point: transform position plus originOffset. The setter subtracts
        /// the offset, so writes and reads round-trip. A transform at (2, 3) with an offset of (0,
        /// 0.5) gives (2, 3.5).
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return this.transform.position.AddOffset(this.monsterDef.offsets.originOffset);
            }
            set
            {
                this.transform.position = value.AddOffset(-this.monsterDef.offsets.originOffset);
            }
        }

        public Vector3 HPBarPosition
        {
            get
            {
                return this.transform.position.AddOffset(this.monsterDef.offsets.hpBarOffset);
            }
        }

        public Vector3 HeadPos
        {
            get
            {
                return this.transform.position.AddOffset(this.monsterDef.offsets.headOffset);
            }
        }

        public float EngageZoneY
        {
            get
            {
                return this.HeadPos.y + this.monsterDef.engageZoneYOffset;
            }
        }

        public Vector3 BodyPos
        {
            get
            {
                return this.circleCollider.bounds.center;
            }
        }

        public Vector3 ColliderCirclePosition
        {
            get
            {
                return this.transform.position.AddOffset(this.monsterDef.offsets.colliderOffset);
            }
        }

        public Vector3 AttackPos
        {
            get
            {
                return this.transform.position.AddOffset(this._currentAttackOffset);
            }
        }

        public float Height
        {
            get
            {
                return this.monsterDef.offsets.bodySize.y;
            }
        }

        public float HalfHeight
        {
            get
            {
                return this.Height * 0.5f;
            }
        }

        public float Width
        {
            get
            {
                return this.monsterDef.offsets.bodySize.x;
            }
        }

        public float CurHP
        {
            get
            {
                return this.attributes.GetAttributeValue(Attrib.CurrentHealth);
            }
        }

        public float MaxHP
        {
            get
            {
                return this.attributes.GetAttributeValue(Attrib.Health);
            }
        }

        public float CurAP
        {
            get
            {
                return this.attributes.GetAttributeValue(Attrib.CurrentAP);
            }
        }

        public float MaxAP
        {
            get
            {
                return this.attributes.GetAttributeValue(Attrib.AbilityPoints);
            }
        }

        public bool IsBoss
        {
            get
            {
                return this.monsterDef.rarity == MonsterRarity.Boss;
            }
        }

        public override float GetMaxHP()
        {
            return this.MaxHP;
        }

        public override Attributes GetAttributes()
        {
            return this.attributes;
        }

        public override float GetAttributeValue(Attrib attribute)
        {
            return this.attributes.GetAttributeValue(attribute);
        }

        /// <summary>
        /// A MaxHP of zero gives an infinite or NaN ratio.
        /// </summary>
        public float CurrentHPRatio
        {
            get
            {
                return this.CurHP / this.MaxHP;
            }
        }

        public float CurrentAPRatio
        {
            get
            {
                return this.CurAP / this.MaxAP;
            }
        }

        /// <summary>
        /// Exact zero is reliable here because TryBlock clamps the shield HP to 0 when it runs out.
        /// </summary>
        private bool IsShieldBroken
        {
            get
            {
                return this._shieldHp == 0f;
            }
        }

        /// <summary>
        /// Creates the child transforms and components that SetMonsterAndLevel later fills in.
        /// instanceId is taken from this object and is what chain damage uses to skip the hit
        /// monster.
        /// </summary>
        private void Awake()
        {
            this.CacheTransform();
            this.InitializeStatusEffects();
            this.transform.tag = "enemy";
            this.spriteTransform = Utils.GameObjects.Create("Sprite", this.transform, true);
            this.spriteRenderer = this.spriteTransform.AddComponent<SpriteRenderer>();
            this.spriteRenderer.sharedMaterial = MaterialCache.PaletizedMaterial;
            this.paletteRenderer = this.spriteTransform.AddComponent<PaletteRenderer>();
            this.tinyAnimator = this.spriteTransform.AddComponent<TinyAnimator>();
            this.circleCollider = this.transform.AddComponent<CircleCollider2D>();
            this.hitEffectTransform = Utils.GameObjects.Create("HitEffect", this.transform, true);
            this.originTransform = Utils.GameObjects.Create("Origin", this.transform, true);
            this.headTransform = Utils.GameObjects.Create("Head", this.transform, true);
            this.attributes = new Attributes();
            this.tinyAnimator.onEnterFrame += this.OnAnimationEnterFrame;
            this.tinyAnimator.onExitFrame += this.OnAnimationExitFrame;
            this.tinyAnimator.onFinishedPlayingClip += new Action<string, string>(this.OnAnimationFinished);
            this.tinySprite = new TinySprite();
            this.instanceId = this.circleCollider.gameObject.GetInstanceID();
        }

        public void ClearForces()
        {
            this.incomingForces.Clear();
        }

        /// <summary>
        /// Resets every piece of per-life state so an instance can be reused. Event subscribers
        /// from the previous use are dropped.
        /// </summary>
        public void SetMonsterAndLevel(MonsterDef def, int level, int spawnedAreaId, MonsterStateDef alternateStateDef = null, int alternatePalette = -1)
        {
            this.spriteRenderer.color = Color.white;
            this.path = null;
            this.hpBar = null;
            this.statusEffectBar = null;
            this.curAIupdateTime = 0f;
            this.onPath = false;
            this.DoingAction = false;
            this.OnTakeDamage = null;
            this.OnDeath = null;
            this.OnStartedPath = null;
            this.OnFinishedPath = null;
            this.bossHandler = null;
            this.paletteRenderer.paletteSprite = null;
            this.spriteRenderer.sprite = null;
            this.currentGroundTile = (CreativeSpore.SuperTilemapEditor.Tile)null;
            this.monsterDef = def;
            this.currentAIType = def.aiType;
            this.level = level;
            this.innocent = def.InnocentUntilAwaken;
            this.master = null;
            this.inSummonCycle = false;
            this.inSpecial = false;
            this.invisible = false;
            this.positionContrained = false;
            this.inSolarFlare = false;
            this.summonCooldown = 0f;
            this._damageFlashTime = 0f;
            this._deathFlashTime = 0f;
            this._wanderTimer = 0f;
            this._damageCausingDeath = null;
            this.engageMentZoneActive = false;
            this.currentEngagementSlow = 0f;
            this.isPlayingInstantKOEffect = false;
            this.wanderBounds = new Bounds(this.transform.position, (Vector3)this.monsterDef.wanderBox);
            this._meleeStatusEffect1 = (StatusEffect)null;
            this._meleeStatusEffect2 = (StatusEffect)null;
            this._currentAttackRadius = def.offsets.attackRadius;
            this._currentAttackOffset = def.offsets.attackCircleOffset;
            this.curRandSpeedOffset = UnityEngine.Random.Range(0f, def.moveSpeedRandOffset);
            this.curOnDamageSpeedBoost = 0f;
            this.transform.localScale = Vector3.one;
            this.moveLeftAnimFlipOnX = false;
            this.optimalAttackPosition = Vector2.zero;
            this._catchupBonusTimer = 0f;
            this.spawnedAreaId = spawnedAreaId;
            this.hitCircles = new HitCircles();
            this.anims = (MonsterAnimations)null;
            this.currentAbility = (MonsterAbilityData)null;
            this.appearing = false;
            this.currentPathRoutine = (Coroutine)null;
            this.specialCooldown = 0f;
            this.diedFromCrit = false;
            this.diedFromOneShot = false;
            if ((Game.inTutorial) && this.monsterDef.id == 0)
                this._ftueGrunt = true;
            else
                this._ftueGrunt = false;
            // Moves the transform down by originOffset so that Position, which adds it back,
            // matches the spawn point.
            this.transform.position = this.transform.position.AddOffset(-this.monsterDef.offsets.originOffset);
            this.tinySprite.Init(this.spriteRenderer);
            this.ApplyColorOffset(Vector4.zero);
            this.ClearForces();
            this.buddies.Clear();
            this.targetPlayer = Game.player;
            this.ClearStatusEffects();
            this.CleanupChronoMasterEffect();
            this.paletteRenderer.ClearMaterialBlock();
            this.tinyAnimator.ClearClips();
            if ((UnityEngine.Object)this.monsterDef != (UnityEngine.Object)null)
            {
                this.anims = def.GetAnims();
                if (this.monsterDef.rarity == MonsterRarity.Boss)
                {
                    this.spriteRenderer.enabled = def.bossDef.usesTinyAnimator;
                    if (def.bossDef.usesTinyAnimator)
                    {
                        this.SetPaletteRenderer(-1);
                    }
                    BossDef bossDef = def.bossDef;
                    // The alternate boss def is used only in play mode, and only once this def id
                    // has been recorded as killed.
                    if (Application.isPlaying && (UnityEngine.Object)def.alternateBossDef != (UnityEngine.Object)null && PlayerManager.monsterMastery.HasKilledMonster(def.id))
                        bossDef = def.alternateBossDef;
                    this.bossHandler = ActorFactory.GetBossFromDef(def.id, bossDef, this.transform);
                    this.bossHandler.Init(this, def, bossDef);
                }
                else
                {
                    this.spriteRenderer.enabled = true;
                    this.SetPaletteRenderer(alternatePalette);
                    this.anims.SetMonsterAnimationClips(this.tinyAnimator);
                }
                this.SetAttributes();
                this.circleCollider.radius = this.monsterDef.offsets.colliderRadius;
                this.circleCollider.offset = this.monsterDef.offsets.colliderOffset;
                this.hitEffectTransform.localPosition = (Vector3)this.monsterDef.offsets.hitEffectOffset;
                this.originTransform.localPosition = (Vector3)this.monsterDef.offsets.originOffset;
                this.headTransform.localPosition = (Vector3)this.monsterDef.offsets.headOffset;
                this._currentState = MonsterState.Alive;
                this.OnStatusEffectsChanged += new Action<Actor>(this.StatusEffectsChanged);
                // Buddies are only spawned during play or pause. They are created at this
                // monster's position with the buddy data's own disableRewards setting.
                if (Game.state == GameState.Playing || Game.state == GameState.Paused)
                {
                    if (this.monsterDef.monsterBuddy != null && this.monsterDef.monsterBuddy.count > 0)
                    {
                        MonsterBuddyData monsterBuddy = this.monsterDef.monsterBuddy;
                        int monsterDefID = this.monsterDef.monsterBuddy.monsterDefID;
                        for (int index = 0; index < this.monsterDef.monsterBuddy.count; ++index)
                        {
                            MonsterDef defOfId = Game.Def.MonsterDefs.GetDefOfId(monsterDefID);
                            Monster buddy = ActorFactory.CreateMonster(defOfId, level, this.spawnedAreaId, this.transform.position, (MonsterStateDef)null, true, monsterBuddy.disableRewards, -1);
                            if ((UnityEngine.Object)buddy != (UnityEngine.Object)null)
                            {
                                this.buddies.Add(buddy);
                                buddy.OnDeath += new Action<Monster>((Monster monster) =>
                                {
                                    if (!((UnityEngine.Object)this.master != (UnityEngine.Object)null) || !this.master.IsAlive())
                                        return;
                                    this.buddies.Remove(buddy);
                                });
                                // Each buddy randomly takes the mirrored offset, so buddies split
                                // between both sides.
                                buddy.currentBuddyOffset = Utils.Random.Bool() ? monsterBuddy.positionOffset.FlipX() : monsterBuddy.positionOffset;
                                buddy.master = this;
                            }
                        }
                    }
                }
                if (this.monsterDef.rarity != MonsterRarity.Boss)
                {
                    if ((UnityEngine.Object)this.anims != (UnityEngine.Object)null && (UnityEngine.Object)this.anims.appear != (UnityEngine.Object)null)
                    {
                        if (this.TryPlayAnimation("appear", (Action)null, false))
                            this.appearing = true;
                    }
                    else
                        this.TryPlayAnimation("idle", (Action)null, false);
                    // An innocent monster listens for player noise until PlayerMadeNoise wakes it.
                    if (this.innocent)
                        Game.player.OnNoiseMade += new Action(this.PlayerMadeNoise);
                }
                if (this.monsterDef.aiType == MonsterAIType.StateDriven)
                    this.stateManager.Init(this, (UnityEngine.Object)alternateStateDef != (UnityEngine.Object)null ? alternateStateDef : this.monsterDef.monsterStateDef);
                if (this.monsterDef.trailData.useTrail)
                {
                    this._curTrailEmitTime = this.monsterDef.trailData.emitRate;
                    this._curTrailEmitDelayTime = this.monsterDef.trailData.emitDelay;
                }
            }
            if ((UnityEngine.Object)Game.player != (UnityEngine.Object)null && (double)Game.player.GetAttributeValue(Attrib.AlwaysShowHPBars) > 0.0)
            {
                this.hpBar = CmpHpBar.Spawn(ScreenHUD.instance.cachedTransform, this);
                this.hpBar.SetType(this.monsterDef);
                this.hpBar.SetProperties(this.CurrentHPRatio, (int)this.CurHP);
            }
            // The idle loop stops once LoopSoundCondition fails, that is, when the monster leaves
            // Alive or its object is deactivated.
            if (this.monsterDef.idleLoopSound != SoundFXType.None)
                Audio.PlaySound(this.monsterDef.idleLoopSound, 0.0f, 0.0f, 0.0f, new Func<float, bool>(this.LoopSoundCondition), this.transform, (AudioSource)null, (Action)null);
            this.ResetRangedAttackTimer();
        }

        /// <summary>
        /// The status bar is spawned the first time effects change during play. The triggering
        /// change is forwarded to it immediately, and later changes reach it through its own
        /// subscription.
        /// </summary>
        private void StatusEffectsChanged(Actor actor)
        {
            if (!Application.isPlaying || Game.state != GameState.Playing || !(this.statusEffectBar == null))
                return;
            this.statusEffectBar = CmpEnemyStatusEffectBar.Spawn(ScreenHUD.instance.cachedTransform, this);
            this.OnStatusEffectsChanged += new Action<Actor>(this.statusEffectBar.OnStatusEffectsChanged);
            this.statusEffectBar.OnStatusEffectsChanged(actor);
        }

        private void SetPaletteRenderer(int alternatePalette = -1)
        {
            this.paletteRenderer.paletteSprite = this.monsterDef.paletteSprite;
            // -1 means the def's own palette variation is used.
            this.paletteRenderer.variation = alternatePalette == -1 ? this.monsterDef.paletteVariation : alternatePalette;
            this.paletteRenderer.ApplyAllMaterialProperties();
        }

        /// <summary>
        /// Every stat grows linearly, and level 1 uses the base value. For example, hp 100 with
        /// hpGrowth 20 at level 5 gives 100 + 4 × 20 = 180. Current HP and AP start full.
        /// </summary>
        private void SetAttributes()
        {
            this.attributes.ResetValues();
            float num1 = this.monsterDef.hp + (this.level - 1) * this.monsterDef.hpGrowth;
            this.attributes.SetBaseValue(Attrib.Health, num1);
            this.attributes.SetBaseValue(Attrib.CurrentHealth, num1);
            float num4 = this.monsterDef.ap + (this.level - 1) * this.monsterDef.apGrowth;
            this.attributes.SetBaseValue(Attrib.AbilityPoints, num4);
            this.attributes.SetBaseValue(Attrib.CurrentAP, num4);
            this.attributes.SetBaseValue(Attrib.AbilityPointRegen, this.monsterDef.apRegenRate);
            float num5 = this.monsterDef.damage + (this.level - 1) * this.monsterDef.damageGrowth;
            this.attributes.SetBaseValue(Attrib.Damage, num5);
            float num6 = this.monsterDef.defenseBase + (this.level - 1) * this.monsterDef.defenseGrowth;
            this.attributes.SetBaseValue(Attrib.Defense, num6);
            float num7 = this.monsterDef.magicDefenseBase + (this.level - 1) * this.monsterDef.magicDefenseGrowth;
            this.attributes.SetBaseValue(Attrib.MagicDefense, num7);
            this.attributes.SetBaseValue(Attrib.DodgeChance, this.monsterDef.dodgeChance);
            // Without a block animation, the shield values are all zero, so IsShieldBroken is true
            // and blocking never happens.
            if ((UnityEngine.Object)this.anims != (UnityEngine.Object)null && this.anims.hasBlock)
            {
                MonsterShieldStats blockStats = this.anims.blockStats;
                this._shieldHp = blockStats.hpBase + (this.level - 1) * blockStats.hpGrowth;
                this._shieldDef = blockStats.defBase + (this.level - 1) * blockStats.defGrowth;
                this._shieldMDef = blockStats.mDefBase + (this.level - 1) * blockStats.mDefGrowth;
            }
            else
            {
                this._shieldHp = 0.0f;
                this._shieldDef = 0.0f;
                this._shieldMDef = 0.0f;
            }
        }

        /// <summary>
        /// Order: base tick, sprite apply, then nothing else while appearing. The wander box, HP
        /// bar, sort order, frame hold and state logic all wait for the appear clip to finish.
        /// </summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);
            this.tinySprite.Apply();
            this._dt = dt;
            if (this.appearing)
                return;
            Vector2 neckPos = this.targetPlayer.NeckPos;
            double x = (double)neckPos.x;
            // The wander box is re-centred on the player every tick. It is raised by half its own
            // height so its bottom edge sits at the neck. With the neck at y 10 and a box 2 high,
            // the centre is y 11 and the box spans y 10 to 12, before wanderBoxOffset.
            float y = neckPos.y + this.wanderBounds.extents.y;
            this.wanderBounds.center = new Vector3((float)x, y).AddOffset(this.monsterDef.wanderBoxOffset);
            bool flag = (double)this.CurHP <= 0.0;

            if (this.hpBar != null)
            {
                // The shown HP is floored, but any value above 0 and up to 1 shows as 1, so a
                // living monster never displays 0. For example, 0.4 shows 1 and 7.9 shows 7.
                int displayHp = 0;
                if (flag)
                    displayHp = 0;
                else if ((double)this.CurHP <= 1.0)
                    displayHp = 1;
                else
                    displayHp = (int)this.CurHP;
                this.hpBar.SetProperties(this.CurrentHPRatio, displayHp);
            }
            if (this.statusEffectBar != null)
                this.statusEffectBar.Tick(dt);
            if ((UnityEngine.Object)this.spriteRenderer != (UnityEngine.Object)null)
                Game.SetSortOrderDepending(this.spriteRenderer, this.transform, this.monsterDef.offsets.originOffset.y);
            // Attack clips ignore the damage hold, so a hit does not freeze an attack mid-swing.
            // Stun, sleep, ChronoMaster and solar flare still freeze it.
            bool flag2 = (UnityEngine.Object)this.tinyAnimator != (UnityEngine.Object)null && !string.IsNullOrEmpty(this.tinyAnimator.CurrentAnimation) && this.tinyAnimator.CurrentAnimation.Contains("attack");
            if (flag)
                this.tinyAnimator.holdFrame = false;
            else
                this.tinyAnimator.holdFrame = (this._holdFrameForDamage && !flag2) || this.HasStatusEffect(StatusEffectType.Stun) || this.HasStatusEffect(StatusEffectType.Sleep) || this.HasStatusEffect(StatusEffectType.ChronoMaster) || this.inSolarFlare;
            // While the player is on a special node, living monsters idle. A dying monster keeps
            // ticking so its death completes.
            if (!this.targetPlayer.OnSpecialNode || this._currentState == MonsterState.Dying)
            {
                switch (this._currentState)
                {
                    case MonsterState.Alive:
                        // Bosses keep ticking even when the player is dead or the game is
                        // quitting.
                        if (this.IsBoss || this.targetPlayer.IsAlive() && Game.state != GameState.Quitting)
                        {
                            this.TickAlive(dt);
                            break;
                        }
                        this.ChillForTheMeanWhile();
                        break;
                    case MonsterState.Dying:
                        this.TickDying(dt);
                        break;
                }
            }
            else
                this.ChillForTheMeanWhile();
        }

        private void ChillForTheMeanWhile()
        {
            if (this.tinyAnimator.CurrentAnimation != "idle" && this._currentState == MonsterState.Alive)
            {
                this.DoingAction = false;
                this.TryPlayAnimation("idle", (Action)null, false);
            }
            this.engageMentZoneActive = false;
            this.currentEngagementSlow = 0.0f;
            this.ApplyColorOffset(Vector4.zero);
        }

        /// <summary>
        /// An instant-KO death waits for the effect's own callback rather than the flash. Otherwise
        /// Died runs as soon as the death flash has run out. For non-bosses, Died moves the state
        /// to Dead, which leaves this branch.
        /// </summary>
        private void TickDying(float dt)
        {
            if (this.isPlayingInstantKOEffect)
                return;
            if ((double)this._deathFlashTime > 0.0)
            {
                this._deathFlashTime -= dt;
                if ((double)this._deathFlashTime <= 0.0)
                {
                    this._deathFlashTime = 0.0f;
                    this.ApplyColorOffset(Vector4.zero);
                }
            }
            if ((double)this._deathFlashTime > 0.0)
                return;
            this.Died();
        }

        /// <summary>
        /// The catch-up timer grows only while the monster is at least monsterCatchupDistance below
        /// the player, and resets once it is level with or above the player. In between it holds
        /// its value. With a distance of 5 and the player at y 20, it grows at y 15 or lower and
        /// resets at y 20 or higher.
        /// </summary>
        private void TickCatchUpSpeed(float dt)
        {
            if (!((UnityEngine.Object)this.targetPlayer != (UnityEngine.Object)null))
            {
                return;
            }
            var y = this.Position.y;
            var playerY = this.targetPlayer.transform.position.y;
            if (y <= playerY - Game.def.monsterCatchupDistance)
            {
                _catchupBonusTimer += dt;
            }
            else if (y >= playerY)
            {
                _catchupBonusTimer = 0.0f;
            }
        }
        
        private void TickAlive(float dt)
        {
            this.hitCircles.UpdatePositions();
            this.summonCooldown -= dt;
            this.specialCooldown -= dt;
            bool ok = false;
            this.TickCatchUpSpeed(dt);
            float speed = this.GetMoveSpeed(dt);
            this.UpdateEngageZone(dt);
            if ((UnityEngine.Object)this.bossHandler != (UnityEngine.Object)null)
            {
                this.bossHandler.Tick(dt);
            }
            else if ((UnityEngine.Object)this.targetPlayer != (UnityEngine.Object)null && this.targetPlayer.IsAlive())
            {
                // HandleAI runs every frame, but isAiTick is true only on the frame the
                // accumulator passes aiUpdateTime. The accumulator then restarts at zero, dropping
                // the excess. With aiUpdateTime 0.2 and dt 0.05, every fifth frame is an AI tick.
                this.curAIupdateTime += dt;
                if ((double)this.curAIupdateTime > (double)Game.Def.astarSettings.aiUpdateTime)
                {
                    ok = true;
                    this.curAIupdateTime = 0.0f;
                }
                this.HandleAI(dt, speed, ok);
            }
            if ((double)this._damageFlashTime > 0.0)
            {
                this._damageFlashTime -= dt;
                if ((double)this._damageFlashTime <= 0.0)
                {
                    this._damageFlashTime = 0.0f;
                    this.ApplyColorOffset(Vector4.zero);
                    this._holdFrameForDamage = false;
                }
            }
            if ((double)this._wanderTimer > 0.0)
                this._wanderTimer -= dt;
            if ((double)this._meleeAttackTimer > 0.0)
                this._meleeAttackTimer -= dt;
            if ((double)this._rangedAttackTimer > 0.0)
                this._rangedAttackTimer -= dt;
            if ((double)this._abilityAttackTimer > 0.0)
                this._abilityAttackTimer -= dt;
            float curAp = this.CurAP;
            float maxAp = this.MaxAP;
            float attributeValue = this.attributes.GetAttributeValue(Attrib.AbilityPointRegen);
            // AP regenerates per second and is capped at MaxAP. With 3 AP, a regen of 2 and dt
            // 0.5, AP becomes 4, limited by the max.
            if ((double)curAp < (double)maxAp)
            {
                float num = Mathf.Min(curAp + attributeValue * dt, maxAp);
                this.attributes.SetBaseValue(Attrib.CurrentAP, num);
            }
            Vector2 zero = Vector2.zero;
            bool flag = false;
            // While constrained or in an instant-KO effect, pending forces are discarded instead
            // of being applied later.
            if (this.positionContrained || this.isPlayingInstantKOEffect)
            {
                this.ClearForces();
            }
            else
            {
                // Each force is a displacement for this frame. It is summed before its time is
                // reduced, so a force added with time 0 moves the monster exactly once and is then
                // removed.
                for (int index = 0; index < this.incomingForces.Count; ++index)
                {
                    Force incomingForce = this.incomingForces[index];
                    zero += incomingForce.forceVector;
                    incomingForce.time -= this._dt;
                    // Any force that applies a deceleration counts as an outside push, such as
                    // knockback. Such a push cancels the current path and enables the collision
                    // correction below.
                    bool flag2 = incomingForce.TryApplyDecceleration(this._dt);
                    if (flag2)
                        flag = true;
                    if ((double)incomingForce.time <= 0.0)
                    {
                        // Stepping the index back after RemoveAt keeps the next element from being
                        // skipped.
                        this.incomingForces.RemoveAt(index);
                        --index;
                    }
                    else
                        this.incomingForces[index] = incomingForce;
                }
            }
            if (flag)
                this.StopPathing();
            Vector2 v = this.AdjustPosBasedOnRayCasts((Vector2)this.Position, zero, flag);
            // The loop works in origin space, the same as Position. The origin offset is removed
            // again before the result is written to the transform.
            this.transform.position = new Vector3(v.x, v.y).AddOffset(-this.monsterDef.offsets.originOffset);
            if (this.monsterDef.trailData.useTrail)
            {
                // After the initial delay runs past zero, the overshoot is taken off the first
                // emit interval to keep timing exact. With a delay of 0.05 left and dt 0.08, the
                // first emit comes 0.03 sooner.
                if ((double)this._curTrailEmitDelayTime > 0.0)
                {
                    this._curTrailEmitDelayTime -= dt;
                    if ((double)this._curTrailEmitDelayTime < 0.0)
                        this._curTrailEmitTime += this._curTrailEmitDelayTime;
                }
                else
                {
                    this._curTrailEmitTime -= dt;
                    if ((double)this._curTrailEmitTime <= 0.0)
                    {
                        GenEffectType particleType = this.monsterDef.trailData.particleTypes[UnityEngine.Random.Range(0, this.monsterDef.trailData.particleTypes.Count)];
                        Game.CreateGenEffect(this.transform.position.AddOffset(this.monsterDef.trailData.emitPosition), particleType, -1, (Transform)null, 1f, (Action)null, false, false);
                        // Adding the rate rather than resetting to it keeps the average rate
                        // steady. At most one particle is emitted per frame.
                        this._curTrailEmitTime += this.monsterDef.trailData.emitRate;
                    }
                }
            }
            this.currentSection = Map.GetCurrentSection(this.transform.position);
        }

        /// <summary>
        /// Collision correction applies only to outside pushes. Walking, paths and summon movement
        /// are not corrected here. The zero-direction box cast acts as an overlap test at the
        /// destination, using the body box.
        /// </summary>
        private Vector2 AdjustPosBasedOnRayCasts(Vector2 originalPos, Vector2 finalVel, bool hadOtherForcesBesidesWalk)
        {
            Vector2 direction = originalPos.AddXY(finalVel.x, finalVel.y);
            if (!hadOtherForcesBesidesWalk || this.inSummonCycle || finalVel == Vector2.zero || this.onPath)
                return direction;
            Vector2 b = direction.AddXY(this.monsterDef.offsets.bodyOffset.x, this.monsterDef.offsets.bodyOffset.y);
            int num = Physics2D.BoxCastNonAlloc(b, this.monsterDef.offsets.bodySize, 0.0f, Vector2.zero, Game.genericCollisionHits, 1000f, -1);
            if (num > 0)
            {
                for (int index = 0; index < num; ++index)
                {
                    RaycastHit2D collisionHit = Game.genericCollisionHits[index];
                    // Only edge colliders correct the move. On each axis where the hit normal is
                    // larger than 0.1, the destination is replaced by the original position pushed
                    // along the normal by collisionCorrectionAmount. A later hit overrides an
                    // earlier one.
                    if ((UnityEngine.Object)collisionHit.collider is EdgeCollider2D)
                    {
                        float x = direction.x;
                        float y = direction.y;
                        if ((double)Mathf.Abs(collisionHit.normal.x) > 0.100000001490116)
                            x = originalPos.x + collisionHit.normal.x * Game.def.collisionCorrectionAmount;
                        if ((double)Mathf.Abs(collisionHit.normal.y) > 0.100000001490116)
                            y = originalPos.y + collisionHit.normal.y * Game.def.collisionCorrectionAmount;
                        direction = new Vector2(x, y);
                    }
                }
            }
            return direction;
        }

        protected void ApplyColorOffset(Vector4 offset)
        {
            this.paletteRenderer.ApplyColorOffset(offset);
        }

        /// <summary>
        /// Stun, ChronoMaster, solar flare, shadow-soldier targeting, position constraint and
        /// instant-KO each freeze the AI and drop any path, so the monster does not resume walking
        /// a stale path.
        /// </summary>
        public void HandleAI(float dt, float moveSpeed, bool isAiTick)
        {
            if (this.positionContrained || this.isPlayingInstantKOEffect || (this.inSolarFlare || this.inShadowSoldierTarget) || (this.HasStatusEffect(StatusEffectType.Stun) || this.HasStatusEffect(StatusEffectType.ChronoMaster)))
            {
                if (this.onPath)
                    this.StopPathing();
                return;
            }
            if (isAiTick && (UnityEngine.Object)this.currentSection != (UnityEngine.Object)null)
                this.currentSection.GetTilesFromWorldPos((Vector2)this.transform.position, out this.currentGroundTile, out this.currentObjectTile, out this.currentCeilingTile, out this.currentOverTile);

            if (isAiTick && this.monsterDef.summonCycle != MonsterSummon.None && !this.inSummonCycle)
                this.TryForSummoningSequence();

            // The special needs a random roll with specialChance truncated to an int, and HP at or
            // below specialHpThreshhold percent. With a threshold of 50, it fires only at half
            // health or less.
            if (isAiTick && (double)this.monsterDef.specialData.specialChance > 0.0 && (!this.inSpecial && !this.inSummonCycle) && (!this.positionContrained && !this.inSolarFlare && (!this.isPlayingInstantKOEffect && (double)this.specialCooldown <= 0.0)) && Utils.Random.PassesRandomRoll((int)this.monsterDef.specialData.specialChance) && (double)this.CurrentHPRatio * 100.0 <= (double)this.monsterDef.specialData.specialHpThreshhold)
                this.TryForSpecial();

            // Innocent monsters, and monsters in a summon or special, skip normal AI until those
            // states end.
            if (!this.innocent && !this.inSummonCycle && !this.inSpecial)
            {
                switch (this.currentAIType)
                {
                    case MonsterAIType.None:
                        break;
                    case MonsterAIType.CloseBuddy:
                        if (isAiTick)
                        {
                            // A buddy whose master is gone or dead kills itself. HP is zeroed
                            // first so IsAlive is false. Died is called directly, which skips
                            // TakeDamage with its labels, sounds and kill stats. TryRemoveBuddies
                            // is what clears master.
                            if ((UnityEngine.Object)this.master == (UnityEngine.Object)null || !this.master.IsAlive())
                            {
                                this.attributes.SetBaseValue(Attrib.CurrentHealth, 0.0f);
                                this.Died();
                                return;
                            }
                            Vector3 pos = this.master.transform.position.RandomXYOffset(new Vector2(0.5f, 0.5f));
                            // The destination is re-picked only on AI ticks, around a jittered
                            // master position plus this buddy's side offset. The walk toward it
                            // happens every frame.
                            this.optimalAttackPosition = this.GetAttackPosFromPos((Vector2)pos, this.currentBuddyOffset, this.monsterDef.meleeAttackDist);
                        }
                        if (!this._doingAction)
                        {
                            this.AddMoveToForce((Vector3)this.optimalAttackPosition, moveSpeed, 0.0f);
                            this.TryPlayAnimation("walk", (Action)null, false);
                            break;
                        }
                        break;
                    case MonsterAIType.StateDriven:
                        this.stateManager.Tick(dt, isAiTick);
                        break;
                }
            }
        }

        public void AddForce(Vector2 force, float lengthTime, Vector2 deccel)
        {
            this.incomingForces.Add(new Force()
            {
                forceVector = force,
                time = lengthTime,
                deccel = deccel
            });
        }

        /// <summary>
        /// speed is a per-frame distance, as returned by GetMoveSpeed. MoveTowards caps the step at
        /// that distance, so the move never overshoots the target.
        /// </summary>
        public void AddMoveToForce(Vector3 to, float speed, float time = 0.0f)
        {
            Vector2 a = (Vector2)this.Position;
            this.AddForce(Vector2.MoveTowards(a, (Vector2)to, speed) - a, time, Vector2.zero);
        }

        /// <summary>
        /// Pushes away from the given point. scalar 0 gives full strength and 1 gives none. The
        /// deceleration on each axis has the opposite sign to the push, so it slows the push down.
        /// </summary>
        public void AddForceToFromWithScalar(Vector2 position, float strength, float deccel, float scalar)
        {
            Vector2 vector2 = new Vector2(this.BodyPos.x - position.x, this.BodyPos.y - position.y).normalized;
            this.AddForce(vector2 * strength * (1f - scalar), 1f, new Vector2(vector2.x < 0.0 ? deccel : -deccel, (double)vector2.y < 0.0 ? deccel : -deccel));
        }

        /// <summary>
        /// Knockback lasts for a time of 1 with a deceleration of 1 against its direction on each
        /// axis. knockbackMultiplier scales it unless the caller opts out.
        /// </summary>
        public void AddDamageForce(Vector2 damageForce, bool applyKnockbackMultiplier = true)
        {
            if (applyKnockbackMultiplier)
                damageForce *= this.monsterDef.knockbackMultiplier;
            float num = 1f;
            this.AddForce(damageForce, 1f, new Vector2(damageForce.x < 0.0 ? num : -num, (double)damageForce.y < 0.0 ? num : -num));
        }

        public void SetMoveSpeedModifier(float amount)
        {
            this.attributes.SetBaseValue(Attrib.MoveSpeedModifier, amount);
        }

        /// <summary>
        /// Engagement slow builds linearly while the player's head is at or above the engage line,
        /// and drops to zero as soon as the head is below it. With engageZoneSlowdown 0.5, two
        /// seconds above the line give 1.
        /// </summary>
        public void UpdateEngageZone(float dt)
        {
            if (!this.monsterDef.useEngagementZone || !this.engageMentZoneActive)
                return;
            if ((double)this.targetPlayer.HeadPos.y >= (double)this.EngageZoneY)
                this.currentEngagementSlow += dt * this.monsterDef.engageZoneSlowdown;
            else
                this.currentEngagementSlow = 0.0f;
        }

        /// <summary>
        /// Only one noise can wake a monster. It drops innocence, shows a "!" label and
        /// unsubscribes itself.
        /// </summary>
        public void PlayerMadeNoise()
        {
            if (!this.innocent)
                return;
            if ((double)this.transform.position.SqrDistanceToV3(this.targetPlayer.transform.position) < (double)this.monsterDef.innocentTriggerRadius)
            {
                Game.CreateBuffLabel(this.HeadPos, "!", UIInGameLabelType.Block);
                this.innocent = false;
                this.targetPlayer.OnNoiseMade -= new Action(this.PlayerMadeNoise);
            }
        }

        /// <summary>
        /// Unblockable hits and instant kills are never blocked. A normal block needs an unbroken
        /// shield, a block animation and a roll. Random.Range(0, 100) returns 0 to 99, so a
        /// blockChance of 30 passes 30 times in 100.
        /// </summary>
        public bool TryBlock(DamageData damageData)
        {
            if (!damageData.canBeBlocked || damageData.instantKill)
                return false;
            bool flag1 = (!this.IsShieldBroken && this.anims.hasBlock && (this.anims.blockStats.blockChance > UnityEngine.Random.Range(0, 100)));
            bool flag2 = this.IsBoss && this.bossHandler.blocking;
            if (!flag1 && !flag2)
                return false;
            float overallDamageModifier = this.GetOverallDamageModifier(damageData, damageData.source as Player);
            float attributeValue1 = this.GetAttributeValue(Attrib.DefenceMod);
            float attributeValue2 = this.GetAttributeValue(Attrib.MagicDefenceMod);
            float num1 = this._shieldDef * (1f + attributeValue1 / 100f);
            float num2 = this._shieldMDef * (1f + attributeValue2 / 100f);
            // The shield's base defence values feed this calculation.
            float num3 = Actor.DamageCalculation(damageData, this._shieldDef, this._shieldMDef, overallDamageModifier);
            this._shieldHp -= num3;
            Game.PlayHitEffectOnActor(damageData, this.transform.position, (Vector3)this.monsterDef.offsets.hitEffectOffset, this.monsterDef.offsets.hitEffectRadius, this);
            // The shield HP is clamped to exactly zero. IsShieldBroken compares with zero, and
            // TryPlayAnimation then switches to the "damaged" clip variants.
            if ((double)this._shieldHp <= 0.0)
            {
                Audio.PlaySound(SoundFXType.BattleBreak, 0.0f, 0.0f, 0.0f, (Func<float, bool>)null, (Transform)null, (AudioSource)null, (Action)null);
                this._shieldHp = 0.0f;
            }
            // A boss reports the block without playing any animation.
            if (this.IsBoss)
                return true;
            // For other monsters, the result is whether the block clip started. The shield has
            // already taken the hit either way. If the clip is missing, TryPlayAnimation runs the
            // callback at once and this returns false.
            this.DoingAction = this.TryPlayAnimation("block", (Action)(() =>
            {
                this.DoingAction = false;
                Game.CreateGenEffect((Vector2)this.BodyPos, GenEffectType.White_Burst, -1, (Transform)null, 1f, (Action)null, false, false);
                Game.CreateDropletsAllVariants(this.Position, LootItemTypes.shield_debris, -1, 0.0f, (CALNEVEL.Utils.Predicate<Droplet>)null);
            }), false);
            return this._doingAction;
        }

        /// <summary>
        /// Both ability costs are compared with a strict "greater than". An ability costing exactly
        /// the current AP does not qualify.
        /// </summary>
        public bool CanUseAbility()
        {
            return !this._doingAction && (double)this._abilityAttackTimer <= 0.0 && (this.anims.hasAbility && ((double)this.CurAP > (double)this.anims.ability_0.apCostPerUse || (double)this.CurAP > (double)this.anims.ability_1.apCostPerUse));
        }

        public Vector2 GetWanderPos()
        {
            return new Vector2(UnityEngine.Random.Range(this.wanderBounds.min.x, this.wanderBounds.max.x) + this.monsterDef.offsets.originOffset.x, UnityEngine.Random.Range(this.wanderBounds.min.y, this.wanderBounds.max.y) + this.monsterDef.offsets.originOffset.y);
        }

        /// <summary>
        /// If the sprite is already outside the camera bounds, the state becomes Dead as a side
        /// effect. The target lies 2 units past the nearer side edge, at a y in the middle half of
        /// the view. With a centre y of 10 and extents of 8, y is drawn from 6 to 14.
        /// </summary>
        public Vector2 GetRunAwayPos()
        {
            Bounds worldBounds = CameraController.worldBounds;
            if (!worldBounds.Intersects(this.spriteRenderer.bounds))
                this._currentState = MonsterState.Dead;
            bool flag = (double)this.transform.position.x < (double)worldBounds.center.x;
            float num1 = worldBounds.extents.y / 2f;
            float y1 = worldBounds.center.y - num1;
            float y2 = worldBounds.center.y + num1;
            float num2 = 2f;
            float x = flag ? worldBounds.min.x - num2 : worldBounds.max.x + num2;
            this.moveLeftAnimFlipOnX = flag;
            return new Vector2(x, UnityEngine.Random.Range(y1, y2));
        }

        /// <summary>
        /// The monster is placed above the player by its own height and a half, plus
        /// meleeAttackDist, and leads a moving player by finalVelocity / 1.5. With Height 2, dist 1
        /// and no offsets or velocity, that is 4 above the player. x is jittered by up to a quarter
        /// of the width either way.
        /// </summary>
        public Vector2 GetMeleeFinalAttackPos()
        {
            var player = this.targetPlayer;
            float x = player.transform.position.x + this.monsterDef.offsets.bodyOffset.x + UnityEngine.Random.Range(-Width / 4f, Width / 4f);
            float y = player.transform.position.y + Height + HalfHeight + monsterDef.meleeAttackDist + monsterDef.offsets.bodyOffset.y + player.finalVelocity / 1.5f;
            return new Vector2(x + monsterDef.offsets.originOffset.x, y + monsterDef.offsets.originOffset.y);
        }

        public Vector2 GetAttackPosFromPos(Vector2 pos, Vector2 offset, float randomRadius)
        {
            Vector2 insideUnitCircle = UnityEngine.Random.insideUnitCircle;
            float num1 = pos.y + insideUnitCircle.y * randomRadius;
            float num2 = (float)((double)pos.x + (double)insideUnitCircle.x * (double)randomRadius + (double)offset.x);
            return new Vector2(num2, num1 + offset.y);
        }

        /// <summary>
        /// Builds a band from rangeMin to rangeMax ahead of the player, moved by the player's
        /// velocity and centred on the lane's x at the band's middle. With the player at y 10, no
        /// offset or velocity, a range of 4 to 8 and a width of 1, the band covers y 14 to 18 and
        /// is 2 wide.
        /// </summary>
        public void SetAttackBounds(float rangeMin, float rangeMax, float width, LanePosition lane = LanePosition.CenterLane)
        {
            float finalProgress;
            var player = this.targetPlayer;
            float y1 = player.transform.position.y + monsterDef.offsets.originOffset.y + player.finalVelocity;
            float num1 = y1 + rangeMin;
            float num2 = y1 + rangeMax;
            var posOnLane = new Vector3(0.0f, (num1 + num2) / 2f);
            var heightOffset = Mathf.Abs(num1 - num2);
            var xPos = this.currentSection.PosOnPathFromWorldPos(posOnLane, lane, out finalProgress).x + this.monsterDef.offsets.originOffset.x;
            var xMin = xPos - width;
            var xMax = xPos + width;
            var widthOffset = Mathf.Abs(xMin - xMax);
            this.attackBounds = new Bounds((Vector3)new Vector2(xPos, posOnLane.y), (Vector3)new Vector2(widthOffset, heightOffset));
        }

        public Vector2 GetRangeOptimalAttackPos()
        {
            if ((UnityEngine.Object)this.targetPlayer != (UnityEngine.Object)null)
            {
                MonsterRangeAttackData rangedData = this.anims.rangedData;
                this.SetAttackBounds(rangedData.rangeMin, rangedData.rangeMax, this.Width);
                return this.attackBounds.RandomPointWithinBounds();
            }
            return Vector2.zero;
        }

        public Vector2 GetAbilityOptimalAttackPos()
        {
            if ((UnityEngine.Object)this.targetPlayer != (UnityEngine.Object)null && this.currentAbility != null)
            {
                this.SetAttackBounds(this.currentAbility.rangeMin, this.currentAbility.rangeMax, this.currentAbility.rangeWidth, this.currentAbility.usePlayerLane ? this.targetPlayer.currentLane : LanePosition.CenterLane);
                return this.attackBounds.RandomPointWithinBounds();
            }
            return Vector2.zero;
        }

        public void TryGoToOptimalAttackRange()
        {
            this.GoTo((Vector3)this.optimalAttackPosition);
        }

        /// <summary>
        /// The result is a distance for this frame, not a speed. With moveSpeed 2, dt 0.02 and a
        /// tile modifier of 0.25, the base step is 0.03. A MoveSpeedModifier of 20 and a full
        /// catch-up bonus of 0.5 raise it to 0.03 × 1.7 = 0.051. Flying monsters ignore the tile
        /// modifier.
        /// </summary>
        public float GetMoveSpeed(float dt)
        {
            float moveSpeed = this.monsterDef.moveSpeed + this.curRandSpeedOffset + this.curOnDamageSpeedBoost;
            // The catch-up bonus ramps linearly from none to catchUpSpeedBonus over
            // catchUpSpeedTimeSeconds of being left behind.
            var loopBonus = Mathf.Clamp01(this._catchupBonusTimer / this.monsterDef.catchUpSpeedTimeSeconds);
            var curLoopBonus = this.monsterDef.catchUpSpeedBonus * loopBonus;
            float num1 = moveSpeed * dt * (1f - (this.monsterDef.isFlying ? 0.0f : MapSection.GetSpeedModifierFromTile(this.currentGroundTile)));
            float attributeValue = this.GetAttributeValue(Attrib.MoveSpeedModifier);
            return num1 * (1f + attributeValue / 100f + curLoopBonus);
        }

        /// <summary>
        /// Pathing and queued clips stop before the attack clip starts. Equipped gear perks are
        /// told of the attack before any animation plays.
        /// </summary>
        private void Attack(MonsterAttackType type)
        {
            this.StopPathing();
            this.ClearQueueAnimation();
            CharacterClassInst currentClassInst = PlayerManager.CurrentClassInst;
            for (int index = 0; index < Singleton<Game>.instance.currentGear.Count; ++index)
            {
                GearInstance gearInstance = Singleton<Game>.instance.currentGear[index];
                if (gearInstance.IsEquipped(currentClassInst))
                {
                    for (int i = 0; i < gearInstance.perkDefs.Count; ++i)
                    {
                        GearPerkDef perkDef = gearInstance.perkDefs[i];
                        perkDef.HandleOnMonsterAttack(gearInstance, this);
                    }
                }
            }
            switch (type)
            {
                case MonsterAttackType.Melee:
                    string animationKey = "meleeattack";
                    this._currentMeleeAttackIndex = 0;
                    // Range(0, 100) > 50 passes for 51 to 99, so meleeattack2 is picked 49 times
                    // in 100 when it exists. The index chosen here decides which melee status
                    // effect EnableAttack may apply.
                    if ((UnityEngine.Object)this.anims.meleeattack2 != (UnityEngine.Object)null && UnityEngine.Random.Range(0, 100) > 50)
                    {
                        animationKey = "meleeattack2";
                        this._currentMeleeAttackIndex = 1;
                    }
                    this.DoingAction = this.TryPlayAnimation(animationKey, new Action(this.DoneDoingAction), false);
                    break;
                case MonsterAttackType.Ranged:
                    this.DoingAction = this.TryPlayAnimation("rangeattack", new Action(this.DoneDoingAction), false);
                    // AP is spent only if the clip actually started.
                    if (this._doingAction)
                        this.ModifyAP(-this.anims.rangedData.apCostPerUse, true, false);
                    break;
                case MonsterAttackType.Ability:
                    if (this.currentAbility != null)
                    {
                        string ability = this.anims.abilityChoices[this.currentAbilityIndex];
                        if (this.MeetsAbilitySpecifics(ability))
                        {
                            this.DoingAction = this.TryPlayAnimation(ability, new Action(this.DoneDoingAction), false);
                            if (this._doingAction)
                                this.ModifyAP(-this.currentAbility.apCostPerUse, true, false);
                        }
                        else
                            this._abilityAttackTimer = this.currentAbility.abilityAttackRate;
                        break;
                    }
                    break;
            }
        }

        private void DoneDoingAction()
        {
            this.DoingAction = false;
        }

        /// <summary>
        /// The instantKill flag skips blocking and zeroes HP whatever the amount. No KO effect and
        /// no death animation play.
        /// </summary>
        public void InstaKill()
        {
            this.TakeDamage(new DamageData()
            {
                instantKill = true,
                playInstantKOEffect = false,
                playDeathAnimation = false
            });
        }

        public DamageData GetRangedDamage()
        {
            MonsterRangeAttackData rangedData = this.monsterDef.GetAnims().rangedData;
            return new DamageData()
            {
                amount = rangedData.damageBase + (this.level - 1) * rangedData.damageGrowth,
                attackType = AttackType.Ranged,
                damageType = rangedData.damageType,
                source = (Actor)this
            };
        }

        public float GetAbilityValue(int ability)
        {
            MonsterAbilityData monsterAbilityData = ability == 1 ? this.anims.ability_1 : this.anims.ability_0;
            return monsterAbilityData.valueBase + (this.level - 1) * monsterAbilityData.valueGrowth;
        }

        public override bool AddStatusEffect(StatusEffect statusEffect)
        {
            // Bosses refuse stun. The ChronoMaster visual is tied to the status and removed when
            // the status ends.
            if (this.IsBoss && statusEffect.type == StatusEffectType.Stun || !base.AddStatusEffect(statusEffect))
                return false;
            if (statusEffect.type == StatusEffectType.ChronoMaster)
            {
                this._chronoMasterEffect = Game.CreateGenEffect((Vector2)this.Position, GenEffectType.ChronoMaster, -1, this.headTransform, 1f, (Action)null, false, false);
                statusEffect.OnRemoval = new Action(this.CleanupChronoMasterEffect);
            }
            return true;
        }

        private void CleanupChronoMasterEffect()
        {
            if (!((UnityEngine.Object)this._chronoMasterEffect != (UnityEngine.Object)null))
                return;
            this._chronoMasterEffect.Kill();
            this._chronoMasterEffect = (GenEffect)null;
        }

        /// <summary>
        /// Returns a fraction added to 1 by DamageCalculation's caller side. A def modifier of -1
        /// or less means immunity and returns -1 before any player bonus. Player values are
        /// percents: def 0.25, type modifier 10 and 3 soul stacks at 5 give 0.25 + 0.1 + 0.15 =
        /// 0.5.
        /// </summary>
        public float GetOverallDamageModifier(DamageData damageData, Player possiblePlayerSource)
        {
            float num1 = 0.0f;
            float damageModifier = this.monsterDef.GetDamageModifier(damageData.damageType);
            num1 += damageModifier;
            if ((double)damageModifier <= -1.0)
                return -1f;
            if ((UnityEngine.Object)possiblePlayerSource != (UnityEngine.Object)null)
            {
                num1 += possiblePlayerSource.GetDamageTypeModifer(damageData.damageType) / 100f;
                float attributeValue1 = possiblePlayerSource.GetAttributeValue(Attrib.SoulStackDamageMod);
                if ((double)attributeValue1 > 0.0)
                    num1 += (float)possiblePlayerSource.SoulStacks * attributeValue1 / 100f;
                float attributeValue2 = possiblePlayerSource.GetAttributeValue(Attrib.HarvestorStackDamageMod);
                if ((double)attributeValue2 > 0.0)
                    num1 += (float)possiblePlayerSource.HarvesterStacks * attributeValue2 / 100f;
            }
            return num1 + this.GetReceiveDamageTypePercentModifiers(damageData) / 100f;
        }

        public bool CollidedWithMonster(Vector2 worldPos, float radius)
        {
            bool flag = false;
            if (Game.CircleWithinCircle((Vector2)this.ColliderCirclePosition, worldPos, this.circleCollider.radius, radius))
                flag = true;
            if (!flag)
                flag = this.hitCircles.CheckCollision(worldPos, radius);
            return flag;
        }

        /// <summary>
        /// Order matters here. A block or a boss parry ends the hit before chain damage, defence or
        /// any other effect applies. A blocked hit still charges the shield inside TryBlock.
        /// onBlocked always runs on a block, but OnBlockedPlayerAttack fires only for player-weapon
        /// hits.
        /// </summary>
        public override bool TakeDamage(DamageData damageData, Action onBlocked = null)
        {
            if (!this.IsAlive())
                return false;
            if (this.TryBlock(damageData))
            {
                if (onBlocked != null)
                    onBlocked();
                if (damageData.fromPlayerWeapon && this.OnBlockedPlayerAttack != null)
                    this.OnBlockedPlayerAttack();
                return false;
            }
            if (this.IsBoss && (UnityEngine.Object)this.bossHandler != (UnityEngine.Object)null)
            {
                if (this.bossHandler.TryParry(damageData))
                    return false;
                if (this.bossHandler.Invincible)
                    return false;
            }
            // Chain damage spreads a positive hit to every other living monster carrying
            // ChainDamage. The status is removed from this monster first, and from each target
            // before it is hit. Without that, the targets' own TakeDamage calls would keep
            // chaining.
            if ((double)damageData.amount > 0.0 && this.HasStatusEffect(StatusEffectType.ChainDamage))
            {
                this.RemoveStatusEffectType(StatusEffectType.ChainDamage);
                // The copy sent down the chain cannot be blocked, dodged, returned or turned into
                // an instant kill. Only the amount and the other flags carry over.
                DamageData damageData1 = damageData.Clone();
                damageData1.canBeBlocked = false;
                damageData1.canBeDodged = false;
                damageData1.damageCanBeReturned = false;
                damageData1.instantKill = false;
                damageData1.playInstantKOEffect = false;
                List<Monster> monsterCollection = new List<Monster>();
                ActorFactory.TryGetActiveMonsterCollection(ref monsterCollection, (Predicate<Monster>)(m => m.instanceId != this.instanceId && m.IsAlive() && m.HasStatusEffect(StatusEffectType.ChainDamage)));
                for (int index = 0; index < monsterCollection.Count; ++index)
                {
                    Monster monster = monsterCollection[index];
                    monster.RemoveStatusEffectType(StatusEffectType.ChainDamage);
                    monster.TakeDamage(damageData1);
                }
            }
            Player player = damageData.source as Player;
            bool flag2 = (UnityEngine.Object)player != (UnityEngine.Object)null;
            float overallDamageModifier = this.GetOverallDamageModifier(damageData, player);
            float attributeValue1 = this.GetAttributeValue(Attrib.DefenceMod);
            float attributeValue2 = this.GetAttributeValue(Attrib.MagicDefenceMod);
            float num2 = this.attributes.GetAttributeValue(Attrib.Defense) * (1f + attributeValue1 / 100f);
            float num3 = this.attributes.GetAttributeValue(Attrib.MagicDefense) * (1f + attributeValue2 / 100f);
            float num4 = Actor.DamageCalculation(damageData, num2, num3, overallDamageModifier);
            // Only player-sourced damage gets the level-gap reduction. For example, a reduction of
            // 0.2 turns 50 damage into 40.
            if (flag2)
            {
                float damageReduction = DefManager.GetMonsterDamageReduction(this.level - player.GetLevel());
                num4 *= 1f - damageReduction;
            }
            // The tool bonus reads Game.player's attribute rather than damageData.source.
            // ToolDamageIncrease 25 gives a factor of 1.25.
            if (damageData.toolInst != null)
            {
                float num5 = 1f + Game.player.GetAttributeValue(Attrib.ToolDamageIncrease) / 100f;
                num4 *= num5;
            }
            float num6 = 0.0f;
            // SnakeSkin soaks damage before HP does. With 30 skin and 50 damage, the skin goes to
            // -20, 20 damage gets through, and the status is removed. With 30 skin and 10 damage,
            // 20 skin is left and no damage gets through.
            if (this.HasStatusEffect(StatusEffectType.SnakeSkin))
            {
                List<StatusEffect> statusEffectsOfType = this.GetStatusEffectsOfType(StatusEffectType.SnakeSkin);
                StatusEffect statusEffect = statusEffectsOfType.Count > 0 ? statusEffectsOfType[0] : (StatusEffect)null;
                num6 = statusEffect != null ? statusEffect.GetAttributeValue(Attrib.SnakeSkin) : 0.0f;
                if ((double)num6 > 0.0)
                {
                    num6 -= num4;
                    num4 = (double)num6 >= 0.0 ? 0.0f : -num6;
                    this.tinySprite.Highlight(Game.def.onQuickShowHighlight, (Action)null, 0.0f);
                    if ((double)num6 > 0.0)
                        statusEffect.SetAttributeValue(Attrib.SnakeSkin, num6);
                    else
                        this.RemoveStatusEffectType(StatusEffectType.SnakeSkin);
                }
            }
            float num7 = this.CurHP;
            float maxHp = this.MaxHP;
            bool flag3 = (double)num7 >= (double)maxHp;
            // A one-shot means the monster was at or above max HP before this hit and the hit
            // reaches zero. It is decided before immortality is checked.
            this.diedFromOneShot = flag3 && (double)num7 - (double)num4 <= 0.0;
            if (!this.monsterDef.immortal)
            {
                // An instant kill zeroes HP whatever the amount. Damage larger than current HP
                // also clamps to zero rather than going negative. An immortal monster keeps its HP
                // but still adds num4 to damageDealt.
                if (damageData.instantKill || (double)num4 > (double)num7)
                    num7 = 0.0f;
                else
                    num7 -= num4;
            }
            Game.currentStats.damageDealt += num4;
            this.attributes.SetBaseValue(Attrib.CurrentHealth, num7);
            Game.PlayHitEffectOnActor(damageData, this.transform.position, (Vector3)this.monsterDef.offsets.hitEffectOffset, this.monsterDef.offsets.hitEffectRadius, this);
            if (!this.monsterDef.immortal)
                Game.CreateDamageLabel(this.HPBarPosition, num4, damageData.GetInGameLabelType());
            if (!this.monsterDef.immortal && !this.IsBoss)
            {
                // The HP bar appears lazily, on the first hit that leaves a non-immortal, non-boss
                // monster damaged but alive.
                if ((double)this.CurHP < (double)this.MaxHP && (double)num7 > 0.0)
                {
                    if (this.hpBar == null)
                    {
                        this.hpBar = CmpHpBar.Spawn(ScreenHUD.instance.cachedTransform, this);
                        this.hpBar.SetType(this.monsterDef);
                    }
                }
            }
            if (!this.IsBoss)
                this.AddDamageForce(new Vector2(damageData.knockbackX, damageData.knockbackY), true);
            SoundFXType sound = SoundFXType.BattleEnemyHitPhysical;
            if ((double)num7 <= 0.0)
            {
                // The killing DamageData is kept for Died. Died reads it to choose the death
                // animation and the reward recipient.
                this._damageCausingDeath = damageData;
                // While the instant-KO effect plays, IsAlive is false and TickDying waits.
                // InstantKoEffectFinished then calls Died.
                this.isPlayingInstantKOEffect = damageData.instantKill && damageData.playInstantKOEffect;
                if (flag2)
                {
                    Vector2 worldPos = (Vector2)this.Position;
                    float attributeValue3 = player.GetAttributeValue(Attrib.Purifier);
                    // Purifier applies only to light-damage kills. It spreads Burn to monsters
                    // within a radius equal to the attribute value, at the player's clamped weapon
                    // power level, or level 1 with no weapon.
                    if ((double)attributeValue3 > 0.0 && damageData.damageType == DamageType.Light)
                    {
                        int powerLevel = player.WeaponInst == null ? 1 : player.ClampedPowerLevelVal(player.WeaponInst.level);
                        StatusEffect statusEffect = new StatusEffect(StatusEffectType.Burn, (Actor)this, powerLevel, false);
                        ActorFactory.AddStatusEffectToMonstersInRange(statusEffect, (Vector3)worldPos, attributeValue3);
                        Game.CreateGenEffect(worldPos, GenEffectType.FireballHitLarge, -1, (Transform)null, 1f, (Action)null, false, false);
                    }
                    float attributeValue4 = player.GetAttributeValue(Attrib.LightFireDamage);
                    if ((double)attributeValue4 > 0.0 && damageData.damageType == DamageType.Light)
                    {
                        float attributeValue5 = player.GetAttributeValue(Attrib.LightFireRadius);
                        GenEffect genEffect = Game.CreateGenEffect(worldPos, GenEffectType.LargeExplosion, -1, (Transform)null, 1f, (Action)null, false, false);
                        Game.DamageMonstersInRadius(worldPos, new DamageData()
                        {
                            amount = attributeValue4,
                            damageType = DamageType.Light,
                            minimumRadius = attributeValue5,
                            maximumRadius = attributeValue5
                        }, 1f, (Action<Monster>)null);
                    }
                }
                if (player == Game.player)
                {
                    PlayerManager.HandleMonsterDeath(this.monsterDef, damageData);
                    this.EvaluateAchievementsOnDeath(damageData);
                    if (player.isCriticalHealth)
                        PlayerStatManager.IncrementStat(PlayerStat.DefeatEnemiesAtCriticalHp, 1L);
                    if (player.IsSuperActive())
                        PlayerStatManager.IncrementStat(PlayerStat.DefeatEnemiesWhileSuperActive, 1L);
                    bool flag4 = damageData.fromPlayerWeapon && player.WeaponInst != null;
                    GearInstance weaponInst = player.WeaponInst;
                    // Soul stacks are granted only for kills by the weapon with this gearDefId.
                    // Each kill adds one stack while the count stays within MaxSoulCollectCount
                    // plus SoulKeeper. With a cap of 5, a sixth stack is refused.
                    if (flag4 && weaponInst.gearDefId == 18)
                    {
                        int soulStacks = Game.player.SoulStacks;
                        int num8 = (int)player.GetAttributeValue(Attrib.MaxSoulCollectCount);
                        int attributeValue3 = num8 + (int)player.GetAttributeValue(Attrib.SoulKeeper);
                        if (soulStacks >= 0 && soulStacks + 1 <= attributeValue3)
                            Game.player.AddStatusEffect(new StatusEffect(StatusEffectType.Souls, (Actor)Game.player, Game.player.GetLevel(), false));
                    }
                    if (flag4 && weaponInst.HasPerkId(247))
                    {
                        int harvesterStacks = Game.player.HarvesterStacks;
                        int attributeValue3 = (int)player.WeaponInst.attributes.GetAttributeValue(Attrib.MaxHarvesterStacks);
                        if (harvesterStacks >= 0 && harvesterStacks + 1 <= attributeValue3)
                            Game.player.AddStatusEffect(new StatusEffect(StatusEffectType.Harvester, (Actor)Game.player, Game.player.GetLevel(), false));
                    }
                }
                // Only non-boss monsters enter Dying with a white flash here. A boss leaves its
                // death flow to bossHandler and stays in its current state.
                if (!this.IsBoss)
                {
                    if (this._damageCausingDeath.playInstantKOEffect)
                    {
                        GenEffect genEffect = Game.CreateGenEffect((Vector2)this.hitEffectTransform.position, GenEffectType.InstantKO, -1, (Transform)null, 1f, (Action)null, false, false);
                        genEffect.finishedCallback = new Action(this.InstantKoEffectFinished);
                        this._holdFrameForDamage = true;
                    }
                    this.GoToDyingState();
                    this.ApplyColorOffset(this.DEATH_FLASH_COLOR);
                    // This matches DEATH_FLASH_TIME. TickDying counts it down before calling Died.
                    this._deathFlashTime = 0.2f;
                }
                switch (this.monsterDef.rarity)
                {
                    case MonsterRarity.Rare:
                        sound = SoundFXType.BattleEnemyKillRare;
                        break;
                    case MonsterRarity.Elite:
                        sound = SoundFXType.BattleEnemyKillElite;
                        break;
                    default:
                        sound = SoundFXType.BattleEnemyKillBasic;
                        break;
                }
                // _ftueGruntCount is static, so it is shared by every monster. Only the first
                // three tutorial grunt kills submit a step.
                if (this._ftueGrunt)
                {
                    switch (Monster._ftueGruntCount)
                    {
                        case 0:
                            MetricManager.SubmitFtue(FtueStep.P1_DefeatGrunt1);
                            break;
                        case 1:
                            MetricManager.SubmitFtue(FtueStep.P1_DefeatGrunt2);
                            break;
                        case 2:
                            MetricManager.SubmitFtue(FtueStep.P1_DefeatGrunt3);
                            break;
                    }
                    ++Monster._ftueGruntCount;
                }
            }
            else
            {
                this.ApplyColorOffset(this.DAMAGE_FLASH_COLOR);
                this._damageFlashTime = 0.1f;
                this._holdFrameForDamage = this._holdFrameForDamage || damageData.shouldPauseFrame;
                if (damageData.damageType == DamageType.Physical)
                {
                    // diedFromCrit is set by any non-lethal physical crit and stays set until the
                    // next SetMonsterAndLevel. GoToDyingState reads it for the splatter check.
                    if (damageData.isCriticalHit)
                    {
                        this.diedFromCrit = true;
                        this.ApplyColorOffset(this.DEATH_FLASH_COLOR);
                        sound = SoundFXType.BattleEnemyHitPhysicalCritical;
                    }
                }
                else
                    sound = SoundFXType.BattleEnemyHitMagical;
                // Damage-over-time ticks play no hit sound.
                if (damageData.fromDot)
                    sound = SoundFXType.None;
            }
            Audio.PlaySound(sound, 0.0f, 0.0f, 0.0f, (Func<float, bool>)null, (Transform)null, (AudioSource)null, (Action)null);
            bool haveDamage = (double)num4 > 0.0;
            // Player-side reactions (melee callback, Muddle roll) and the one-time on-damage speed
            // boost need real damage from a player source. curOnDamageSpeedBoost is only cleared
            // in SetMonsterAndLevel.
            if (haveDamage && flag2)
            {
                if (flag2)
                {
                    if (damageData.attackType == AttackType.Melee)
                        player.OnMonsterTakeMeleeDamage(num4);
                    if (Utils.Random.PassesRandomRoll(player.GetAttributeValue(Attrib.BrackenChance)))
                        this.AddStatusEffect(new StatusEffect(StatusEffectType.Muddle, (Actor)player, player.WeaponInst == null ? 1 : player.WeaponInst.level, false));
                }
                if ((double)this.curOnDamageSpeedBoost <= 0.0 && (double)this.monsterDef.moveSpeedOnDmgBonus > 0.0)
                    this.curOnDamageSpeedBoost = this.monsterDef.moveSpeedOnDmgBonus;
            }
            if (this.OnTakeDamage != null)
                this.OnTakeDamage(damageData);
            // The return value is true when damage got through, or when SnakeSkin still has some
            // of the hit absorbed and left over.
            if ((double)num6 > 0.0)
                haveDamage = true;
            return haveDamage;
        }

        private void InstantKoEffectFinished()
        {
            this.Died();
        }

        private void EvaluateAchievementsOnDeath(DamageData damage)
        {
            if (Game.player.WeaponInst != null && Game.player.WeaponInst.GearDef.id == 229 && damage.fromPlayerWeapon)
                PlayerManager.playerAchievements.ModProgress(Achieve.Brawler, 1, false, UISubType.None);
            if (Game.player.IsSuperActive())
                PlayerManager.playerAchievements.ModProgress(Achieve.Omnipotent, 1, false, UISubType.None);
            PlayerManager.playerAchievements.ModProgress(Achieve.BountyHunter, 1, false, UISubType.None);
            QuestManager.AddQuestProgress(TaskType.DefeatMonsters, this.monsterDef.id, 1, true);
            if (this.monsterDef.questItemDrops != null && this.monsterDef.questItemDrops.Count > 0)
            {
                for (int index = 0; index < this.monsterDef.questItemDrops.Count; ++index)
                {
                    QuestStepSpawnables questItemDrop = this.monsterDef.questItemDrops[index];
                    if (QuestManager.IsQuestAtStepId(questItemDrop.questId, questItemDrop.stepId))
                        questItemDrop.spawnables.Spawn(this.Position, currentSection.currentNode.areaId);
                }
            }
            if (this.monsterDef.rarity == MonsterRarity.Boss)
                PlayerManager.playerAchievements.ModProgress(Achieve.Hero, 1, false, UISubType.None);
            this.ToolSpecificOnDeathChecks(damage);
            this.MonsterTypeSpecificOnDeathChecks();
            this.MonsterSpecificChecks();
        }

        private void ToolSpecificOnDeathChecks(DamageData damage)
        {
            if (damage.toolInst == null)
                return;
            switch ((BattleToolType)damage.toolInst.toolDefId)
            {
                case BattleToolType.AncientUrn:
                    PlayerManager.playerAchievements.ModProgress(Achieve.HelpfromBeyond, 1, false, UISubType.None);
                    break;
                case BattleToolType.ArcaneSpellbook:
                    PlayerManager.playerAchievements.ModProgress(Achieve.KnowledgeisPower, 1, false, UISubType.None);
                    break;
                case BattleToolType.Boomerang:
                    PlayerManager.playerAchievements.ModProgress(Achieve.HerosBestFriend, 1, false, UISubType.None);
                    break;
                case BattleToolType.MagicBow:
                    PlayerManager.playerAchievements.ModProgress(Achieve.Sharpshooter, 1, false, UISubType.None);
                    break;
                case BattleToolType.MegaHammer:
                    PlayerManager.playerAchievements.ModProgress(Achieve.MegatonSlam, 1, false, UISubType.None);
                    break;
            }
        }

        private void MonsterTypeSpecificOnDeathChecks()
        {
            switch (this.monsterDef.type)
            {
                case MonsterType.Goblin:
                    PlayerManager.playerAchievements.ModProgress(Achieve.FamiliarFaces, 1, false, UISubType.None);
                    break;
                case MonsterType.Avian:
                    PlayerManager.playerAchievements.ModProgress(Achieve.PigeonPlucking, 1, false, UISubType.None);
                    break;
                case MonsterType.Undead:
                    PlayerManager.playerAchievements.ModProgress(Achieve.CurseCleanser, 1, false, UISubType.None);
                    break;
                case MonsterType.Kobold:
                    PlayerManager.playerAchievements.ModProgress(Achieve.StealThis, 1, false, UISubType.None);
                    break;
            }
        }

        private void MonsterSpecificChecks()
        {
            switch (this.monsterDef.id)
            {
                case 70:
                    PlayerManager.playerAchievements.ModProgress(Achieve.TheEnd, 1, false, UISubType.None);
                    break;
                case 71:
                    PlayerManager.playerAchievements.ModProgress(Achieve.ChampionofLight, 1, false, UISubType.None);
                    break;
            }
        }

        public bool LoopSoundCondition(float runningTime)
        {
            return this._currentState == MonsterState.Alive && (UnityEngine.Object)this.gameObject != (UnityEngine.Object)null && this.gameObject.activeSelf;
        }

        /// <summary>
        /// Screen splatter needs a crit or one-shot kill, the setting enabled, and at least one
        /// variant in the def.
        /// </summary>
        private void GoToDyingState()
        {
            this._currentState = MonsterState.Dying;
            if (!Game.gameSettings.disableScreenSplatter && (this.diedFromCrit || this.diedFromOneShot) && this.monsterDef.screenSplatterVariants.Count > 0)
            {
                int index = this.monsterDef.screenSplatterVariants.RandElement<int>();
                int num = UnityEngine.Random.Range(this.monsterDef.splatCountMin, this.monsterDef.splatCountMax);
                for (int i = 0; i < num; ++i)
                    Game.SpawnScreenSplatter((Vector2)this.Position, Game.def.screenSplatterSettings, index, this.monsterDef.splatRadius);
            }
            this.CleanupChronoMasterEffect();
        }

        /// <summary>
        /// For non-bosses, Died tears down the bars, releases buddies and stops pathing. A death
        /// clip plays only when the killing hit asked for one without an instant-KO effect. The
        /// order is a weighted normal death, then the fallback, then a poof. A null
        /// _damageCausingDeath plays nothing.
        /// </summary>
        public void Died()
        {
            if (!this.IsBoss)
            {
                this._currentState = MonsterState.Dead;
                this.DestroyHPBar();
                this.DestroyStatusEffectBar();
                this.TryRemoveBuddies();
                this.StopPathing();
                if (this._damageCausingDeath != null && !this._damageCausingDeath.playInstantKOEffect && this._damageCausingDeath.playDeathAnimation)
                {
                    if (this.anims.hasDeath && Utils.Random.PassesRandomRoll(this.anims.deathClipWeight))
                        this.PlayNormalDeathAnimation();
                    else if (this.anims.hasDeathFallback)
                        this.PlayDeathFallbackAnimation();
                    else
                        this.PlayRandomDeathPoof();
                }
            }
            // Kill counters increase even without a player source. The player-based bonuses and
            // loot rolls below apply only when the killing DamageData came from a Player.
            if (!this.disableRewards)
            {
                if (this.HasStatusEffect(StatusEffectType.MageMark))
                {
                    float attributeValue = this.GetAttributeValue(Attrib.MageMarkApGain);
                    Game.player.ModifyAP(attributeValue, true, false, true);
                }
                Player player = this._damageCausingDeath != null ? this._damageCausingDeath.source as Player : (Player)null;
                bool hadPlayerSource = (UnityEngine.Object)player != (UnityEngine.Object)null;
                ++Game.currentStats.kills;
                if (Game.currentStats.areaStats != null)
                    ++Game.currentStats.areaStats.kills;
                ++Game.currentStats.sessionStats.monstersKilled;
                if (Game.InRush)
                    ++CALNEVEL.Rushes.playerRushInstance.monsterKills;
                MonsterTierValues monsterValuesForTier = DefManager.GetMonsterValuesForTier(this.monsterDef.tier);
                float lootDropInc = monsterValuesForTier.lootDropInc;
                // Players below lootIncreaseEndLevel get more drops, scaled by how far below they
                // are. With an end level of 10 and 50 percent, level 4 gives 7/10 × 50 = 35
                // percent, and level 9 gives 10 percent.
                if (hadPlayerSource && player.GetLevel() < Game.Def.lootIncreaseEndLevel)
                {
                    int levelsBelowEnd = Game.Def.lootIncreaseEndLevel - player.GetLevel() + 1;
                    float lowLevelIncrease = Game.Def.lootIncreasePercent * ((float)levelsBelowEnd / (float)Game.Def.lootIncreaseEndLevel);
                    lootDropInc *= 1f + lowLevelIncrease / 100f;
                }
                float lootIncrease = 0.0f;
                if (hadPlayerSource && this.monsterDef.type == MonsterType.Undead)
                    lootIncrease += player.GetAttributeValue(Attrib.UndeadDropMoreLootIncrease);
                if (hadPlayerSource && this.monsterDef.type == MonsterType.Goblin)
                    lootIncrease += player.GetAttributeValue(Attrib.GoblinDropMoreLootIncrease);
                if (hadPlayerSource)
                {
                    lootIncrease += player.CalculateLuckFactor(Game.def.luckData.luckLootIncrease, Game.def.luckData.luckLootCap);
                    lootIncrease += player.GetAttributeValue(Attrib.PPFlawlessVictoryLootIncrease);
                    lootIncrease += player.GetAttributeValue(Attrib.GearDropRate);
                    lootIncrease += player.GetAttributeValue(Attrib.MoreLoot);
                }
                float gearDropIncrement = lootDropInc * (1f + lootIncrease / 100f);
                if (hadPlayerSource)
                {
                    float lootLevelModifier = DefManager.GetMonsterLootIncrementModifier(this.level - player.GetLevel());
                    gearDropIncrement *= 1f + lootLevelModifier;
                    // The gear drop ticker is kept within 0 to 100.
                    player.gearDropTicker = Mathf.Clamp(player.gearDropTicker + gearDropIncrement, 0.0f, 100f);
                }

                int goldReward = DefManager.GetMonsterGoldReward(this.monsterDef.tier, this.level);
                if (hadPlayerSource)
                    goldReward = Mathf.RoundToInt(goldReward * (1f + player.GetAttributeValue(Attrib.GoldDropIncrease) / 100f));
                float goldMultiplier = 1f;
                // Double-gold events do not stack. The global event wins, and the others are split
                // by whether the def has a bossDef.
                if (Game.bonusEvents.BonusEventActive(BonusEventType.DoubleGoldGlobal))
                    goldMultiplier = 2f;
                else if ((UnityEngine.Object)this.monsterDef.bossDef == (UnityEngine.Object)null && Game.bonusEvents.BonusEventActive(BonusEventType.DoubleGoldMonsters))
                    goldMultiplier = 2f;
                else if ((UnityEngine.Object)this.monsterDef.bossDef != (UnityEngine.Object)null && Game.bonusEvents.BonusEventActive(BonusEventType.DoubleGoldBosses))
                    goldMultiplier = 2f;
                if (goldMultiplier > 1f)
                    goldReward = Mathf.RoundToInt(goldReward * goldMultiplier);
                // Each unit of gold becomes its own droplet.
                for (int i = 0; i < goldReward; ++i)
                    Game.CreateDroplet(this.hitEffectTransform.position, LootItemTypes.goldDroplet, this.spawnedAreaId);

                float xpReward = DefManager.GetMonsterXpReward(this.monsterDef.tier, this.level);
                float xpMultiplier = 1f;
                if (Game.bonusEvents.BonusEventActive(BonusEventType.DoubleXPGlobal))
                    xpMultiplier = 2f;
                else if ((UnityEngine.Object)this.monsterDef.bossDef == (UnityEngine.Object)null && Game.bonusEvents.BonusEventActive(BonusEventType.DoubleXPMonster))
                    xpMultiplier = 2f;
                else if ((UnityEngine.Object)this.monsterDef.bossDef != (UnityEngine.Object)null && Game.bonusEvents.BonusEventActive(BonusEventType.DoubleXPBosses))
                    xpMultiplier = 2f;
                if (xpMultiplier > 1f)
                    xpReward *= xpMultiplier;
                PlayerManager.AddXp(xpReward, this.hitEffectTransform.position, this.spawnedAreaId, true, true, true, true);

                if ((UnityEngine.Object)player == (UnityEngine.Object)Game.player && this._damageCausingDeath != null && this._damageCausingDeath.fromPlayerWeapon)
                {
                    GearInstance weaponInst = player.WeaponInst;
                    if (weaponInst != null)
                        PlayerManager.IncreaseUsageCount(UsageType.Weapons, weaponInst.gearDefId, 1);
                }
                if ((UnityEngine.Object)player != (UnityEngine.Object)null)
                {
                    Game.TryLootDrop(player, this, this._damageCausingDeath, this.spawnedAreaId);
                    MysteryChestsDropData mysteryChestDropData = PlayerManager.mysteryChestDropData;
                    // Only one mystery chest of each type may be pending. The remaining-chest
                    // count is decremented before the server is asked.
                    if (!PlayerManager.HasPendingMysteryChestOfType(MysteryChestType.Mystery) && (double)player.mysteryChestSpawnTimer <= 0.0 && (mysteryChestDropData != null && mysteryChestDropData.chestsRemaining > 0))
                    {
                        --mysteryChestDropData.chestsRemaining;
                        Vector3 inPosition = UI.WorldToUI(this.hitEffectTransform.position);
                        Game.CheckServerForMysteryChestDrop(MysteryChestType.Mystery, inPosition);
                    }
                    if (this.IsBoss && !PlayerManager.HasPendingMysteryChestOfType(MysteryChestType.SuperMystery))
                    {
                        Vector3 inPosition = UI.WorldToUI(this.hitEffectTransform.position);
                        Game.CheckServerForMysteryChestDrop(MysteryChestType.SuperMystery, inPosition);
                    }
                }
            }
            // OnDeath is always raised last, even when rewards are disabled or the death came from
            // a buddy losing its master.
            if (this.OnDeath != null)
                this.OnDeath(this);
        }

        private void PlayNormalDeathAnimation()
        {
            if ((UnityEngine.Object)this.anims.deathPalette != (UnityEngine.Object)null)
            {
                this.paletteRenderer.ClearMaterialBlock();
                this.paletteRenderer.paletteSprite = this.anims.deathPalette;
                this.paletteRenderer.variation = this.anims.deathPalletteVariation;
                this.paletteRenderer.ApplyAllMaterialProperties();
            }
            Action callBack = Game.def.MonsterDefs.useDeathFlicker ? new Action(this.DeathFlicker) : new Action(this.DoneDoingAction);
            this.DoingAction = this.TryPlayAnimation("death", callBack, false);
            if (!this._doingAction)
                return;
            Vector3 deathOffset = (Vector3)this.monsterDef.offsets.deathOffset;
            this.transform.position += deathOffset;
        }

        private void PlayRandomDeathPoof()
        {
            this.DoingAction = false;
            this.tinyAnimator.Stop();
            this.spriteRenderer.sprite = (Sprite)null;
            // Picks one of three consecutive effect types, starting at 19.
            EffectType effectType = (EffectType)(19 + UnityEngine.Random.Range(0, 3));
            EffectManager.PlayEffect(effectType, this.transform.position.AddOffset(this.monsterDef.offsets.deathOffset), (Transform)null, true, (Action)null, 0.0f, null, 0);
        }

        private void PlayDeathFallbackAnimation()
        {
            if ((UnityEngine.Object)this.anims.fallbackDeathPalette != (UnityEngine.Object)null)
            {
                this.paletteRenderer.ClearMaterialBlock();
                this.paletteRenderer.paletteSprite = this.anims.fallbackDeathPalette;
                this.paletteRenderer.variation = this.anims.fallbackDeathPalletteVariation;
                this.paletteRenderer.ApplyAllMaterialProperties();
            }
            Action callBack = Game.def.MonsterDefs.useDeathFlicker ? new Action(this.DeathFlicker) : new Action(this.DoneDoingAction);
            this.DoingAction = this.TryPlayAnimation("deathFallback", callBack, false);
            if (!this._doingAction)
                return;
            Vector3 deathOffset = (Vector3)this.monsterDef.offsets.deathOffset;
            this.transform.position += deathOffset;
        }

        /// <summary>
        /// The flicker finishes by clearing DoingAction, like the non-flicker path.
        /// </summary>
        private void DeathFlicker()
        {
            StartCoroutine(Utils.Coroutines.RetroAlphaFlicker(this.spriteRenderer, 1f, 0.0f, Game.def.MonsterDefs.deathFlickerTime, Game.def.MonsterDefs.deathFlickerTotalTime, Game.def.curves.alphaFlickerCurve, new Action(this.DoneDoingAction), Game.def.MonsterDefs.deathStartFlickerDelay));
        }

        public void Cleanup()
        {
            this._holdFrameForDamage = false;
            this._damageFlashTime = 0.0f;
            this.ApplyColorOffset(Vector4.zero);
        }

        /// <summary>
        /// The heal is capped at max HP. The label shows the requested amount, not the amount
        /// actually healed.
        /// </summary>
        public override void HealHP(float amount, bool playEffect = true)
        {
            float num = this.attributes.GetAttributeValue(Attrib.CurrentHealth) + amount;
            this.attributes.SetBaseValue(Attrib.CurrentHealth, Mathf.Min(num, this.attributes.GetAttributeValue(Attrib.Health)));
            if (playEffect)
                this.PlayPaletteAnim(Game.Def.animPaletteDefs.greenAnim, 1);
            Game.CreateDamageLabel(this.HeadPos, amount, DamageFontType.HealHP);
        }

        /// <summary>
        /// AP is kept between 0 and max. Gains always show a label. Losses show one only when
        /// requested.
        /// </summary>
        public void ModifyAP(float amount, bool playGainEffect = true, bool showNegativeDmgNumber = false)
        {
            float attributeValue1 = this.attributes.GetAttributeValue(Attrib.CurrentAP);
            float attributeValue2 = this.attributes.GetAttributeValue(Attrib.AbilityPoints);
            float num = Mathf.Clamp(attributeValue1 + amount, 0.0f, attributeValue2);
            this.attributes.SetBaseValue(Attrib.CurrentAP, num);
            if ((double)amount > 0.0)
            {
                Vector3 position = this.transform.position;
                if (playGainEffect)
                {
                    EffectManager.PlayFgEffect(EffectType.ap_gain, position, this.transform, false, (Action)null, 0.0f, this, 0);
                    this.PlayPaletteAnim(Game.Def.animPaletteDefs.blueAnim, 1);
                }
                Game.CreateDamageLabel(this.BodyPos, amount, DamageFontType.HealAP);
            }
            else
            {
                if ((double)amount >= 0.0 || !showNegativeDmgNumber)
                    return;
                Game.CreateDamageLabel(this.BodyPos, amount, DamageFontType.HealAP);
            }
        }

        public void DestroyHPBar()
        {
            if (!(this.hpBar != null))
                return;
            this.hpBar.Destroy();
            this.hpBar = (CmpHpBar)null;
        }

        public void DestroyStatusEffectBar()
        {
            if (this.statusEffectBar != null)
            {
                this.OnStatusEffectsChanged -= new Action<Actor>(this.statusEffectBar.OnStatusEffectsChanged);
                this.statusEffectBar.Destroy();
            }
            this.OnStatusEffectsChanged -= new Action<Actor>(this.StatusEffectsChanged);
        }

        /// <summary>
        /// Buddies are only detached here. A CloseBuddy then kills itself on its next AI tick.
        /// </summary>
        public void TryRemoveBuddies()
        {
            if (this.buddies.Count <= 0)
                return;
            for (int index = 0; index < this.buddies.Count; ++index)
            {
                Monster buddy = this.buddies[index];
                buddy.master = (Monster)null;
            }
        }

        /// <summary>
        /// The level-gap multiplier and BonusDamage are fractions, while DamageMod is a percent.
        /// For example, Damage 10 with a multiplier of 0.2 and DamageMod 50 gives 10 × 1.7 = 17.
        /// </summary>
        public float GetDamageOutput(Player player)
        {
            float attributeValue1 = this.attributes.GetAttributeValue(Attrib.Damage);
            int num1 = this.level - player.GetLevel();
            float num2 = DefManager.GetMonsterDamageMultiplier(num1);
            float attributeValue2 = this.attributes.GetAttributeValue(Attrib.BonusDamage);
            float num3 = num2 + attributeValue2;
            float attributeValue3 = this.attributes.GetAttributeValue(Attrib.DamageMod);
            float num4 = num3 + attributeValue3 / 100f;
            return attributeValue1 * (1f + num4);
        }

        /// <summary>
        /// An instant-KO effect keeps the monster dead even though its removal is delayed.
        /// </summary>
        public bool IsAlive()
        {
            return (double)this.CurHP > 0.0 && !this.isPlayingInstantKOEffect;
        }

        /// <summary>
        /// A monster counts as weak at 35 percent HP or below.
        /// </summary>
        public bool IsWeak()
        {
            return (double)this.CurrentHPRatio <= 0.349999994039536;
        }

        /// <summary>
        /// For def id 2, ability_0 needs another living, damaged monster with a different def id on
        /// screen. This matches the targets ShamanHeal can pick.
        /// </summary>
        public bool MeetsAbilitySpecifics(string abilityKey)
        {
            bool flag = true;
            switch (this.monsterDef.id)
            {
                case 2:
                    if (abilityKey == "ability_0")
                    {
                        int num = 0;
                        if (ActorFactory.currentOnScreenMonsters.Count > 0)
                        {
                            for (int index = 0; index < ActorFactory.currentOnScreenMonsters.Count; ++index)
                            {
                                Monster currentOnScreenMonster = ActorFactory.currentOnScreenMonsters[index];
                                if (currentOnScreenMonster.monsterDef.id != 2 && currentOnScreenMonster.IsAlive() && (double)currentOnScreenMonster.CurHP < (double)currentOnScreenMonster.MaxHP)
                                    ++num;
                            }
                        }
                        flag = num > 0;
                        break;
                    }
                    break;
            }
            return flag;
        }

        /// <summary>
        /// Hits during the player's super only count when the player can take damage in super.
        /// </summary>
        public bool WillDoMeleeDmgToPlayer()
        {
            bool flag = this.targetPlayer.IsSuperActive() && !this.targetPlayer.CanTakeDamageWhileInSuper();
            return this.WillDealDamage((Vector3)this.targetPlayer.ColliderCenter, this.targetPlayer.Player_CircleCollider2D.radius) && !flag;
        }

        /// <summary>
        /// The attack circle overlaps the target circle when the distance between centres is at
        /// most the sum of the radii.
        /// </summary>
        public bool WillDealDamage(Vector3 colliderCenter, float colliderRadius)
        {
            return (double)Vector2.Distance(this.AttackPos.Vec2(), (Vector2)colliderCenter) <= (double)this._currentAttackRadius + (double)colliderRadius;
        }

        /// <summary>
        /// One DamageData object per monster is reused and mutated on every call, so a caller
        /// holding an earlier result sees it change. ShadowTouch effects on the player add up: two
        /// of 10 give +20 percent.
        /// </summary>
        public DamageData GetDamage()
        {
            var relevantStatusEffects = this.targetPlayer.GetStatusEffectsOfType(StatusEffectType.ShadowTouch);
            float shadowDamage = 0;
            for (int i = 0; i < relevantStatusEffects.Count; i++)
            {
                shadowDamage += relevantStatusEffects[i].GetAttributeValue(Attrib.Damage);
            }

            var baseDamage = (GetDamageOutput(this.targetPlayer) * (1f + shadowDamage / 100f)) * (1f - GetAttributeValue(Attrib.WeakenedDamagePercent) / 100f);

            if (this.currentDamage == null)
            {
                this.currentDamage = new DamageData()
                {
                    amount = baseDamage,
                    knockBack = true,
                    attackType = AttackType.Melee,
                    damageType = this.monsterDef.damageType,
                    source = (Actor)this
                };
            }
            else
            {
                this.currentDamage.amount = baseDamage;
                this.currentDamage.damageType = this.monsterDef.damageType;
                if (this.inSpecial)
                {
                    this.currentDamage.amount *= this.monsterDef.specialData.damageMod;
                    this.currentDamage.damageType = this.monsterDef.specialData.damageType;
                }
                else if (this.currentAbility != null)
                {
                    this.currentDamage.amount *= this.currentAbility.damageMult;
                    this.currentDamage.damageType = this.currentAbility.damageType;
                }
            }
            return this.currentDamage;
        }

        public void StopCoroutines()
        {
            this.StopPathing();
        }

        /// <summary>
        /// Stopping by name works because FollowPathCR is only started by name.
        /// </summary>
        public void StopPathing()
        {
            this.onPath = false;
            this.StopCoroutine("FollowPathCR");
            this.currentPathRoutine = (Coroutine)null;
        }

        public void PlayPaletteAnim(AnimPaletteData data, int playCount)
        {
            this.paletteRenderer.PlayPaletteAnim(data, playCount);
        }

        public void PlayPaletteAnim(AnimPaletteData data, float playTime)
        {
            this.paletteRenderer.PlayPaletteAnim(data, playTime);
        }

        public void PlayPaletteAnim(AnimPaletteData data)
        {
            this.paletteRenderer.PlayPaletteAnim(data);
        }

        public override void PlayStatusEffectPaletteAnim(StatusEffect statusEffect)
        {
            float currentDuration = statusEffect.currentDuration;
            if (statusEffect.type != StatusEffectType.Invulnverable)
                return;
            this.PlayPaletteAnim(Game.Def.animPaletteDefs.yellowAnim, currentDuration);
        }

        private void GoToAttackPos(float dt)
        {
            if (this.onPath || this._doingAction)
                return;
            float moveSpeed = this.GetMoveSpeed(dt);
            this.AddMoveToForce((Vector3)this.optimalAttackPosition, moveSpeed, 0.0f);
            this.TryPlayAnimation("walk", (Action)null, this.moveLeftAnimFlipOnX);
        }

        /// <summary>
        /// lastStateAction is updated last, so code inside this call can tell whether the action
        /// has just been entered.
        /// </summary>
        public void DoAction(MonsterStateAction action, float dt, bool isAiTick)
        {
            switch (action)
            {
                case MonsterStateAction.Idle:
                    if (!(this.tinyAnimator.CurrentAnimationKey == "appear"))
                    {
                        this.TryPlayAnimation("idle", (Action)null, false);
                        break;
                    }
                    break;
                case MonsterStateAction.FunIdle:
                    this.TryPlayAnimation("fun_idle", (Action)null, false);
                    break;
                case MonsterStateAction.MeleeAtk:
                    // Melee is allowed only after both the melee cooldown and the wander phase
                    // that follows an attack have run out. During wandering, the target is a
                    // wander point instead of the player.
                    this._canMeleeAttack = (double)this._meleeAttackTimer <= 0.0 && (double)this._wanderTimer <= 0.0;
                    if (isAiTick)
                    {
                        this.optimalAttackPosition = (double)this._wanderTimer <= 0.0 ? this.GetMeleeFinalAttackPos() : this.GetWanderPos();
                        if (!this._doingAction)
                            this.TryGoToOptimalAttackRange();
                    }
                    this._isInAttackBounds = this.InOptimalAttackRange();
                    if (this._isInAttackBounds && this._canMeleeAttack && !this._doingAction)
                    {
                        this._willDoDamageToPlayer = this.WillDoMeleeDmgToPlayer();
                        if (this._willDoDamageToPlayer)
                            this.Attack(MonsterAttackType.Melee);
                    }
                    this.GoToAttackPos(dt);
                    break;
                case MonsterStateAction.RangedAtk:
                    if (isAiTick)
                    {
                        this.optimalAttackPosition = this.GetRangeOptimalAttackPos();
                        if (!this._doingAction)
                            this.TryGoToOptimalAttackRange();
                    }
                    this._isInAttackBounds = this.InAttackBounds();
                    this._canRangedAttack = this.CanUseRangedAttack();
                    // A ranged attack fires only while the monster is above the player's head.
                    if (this._isInAttackBounds && this._canRangedAttack && ((double)this.Position.y > (double)Game.player.HeadPos.y && !this._doingAction))
                        this.Attack(MonsterAttackType.Ranged);
                    this.GoToAttackPos(dt);
                    break;
                case MonsterStateAction.Ability:
                    // The ability is chosen once, when the action is entered, so a weighted pick
                    // is not re-rolled every frame.
                    if (this.lastStateAction != action)
                    {
                        if (this.anims.abilityCount > 1)
                        {
                            this.currentAbilityIndex = Utils.Array.Weights(this.anims.abilityWeights);
                            this.currentAbility = this.currentAbilityIndex == 1 ? this.anims.ability_1 : this.anims.ability_0;
                        }
                        else
                        {
                            this.currentAbility = this.anims.ability_0;
                            this.currentAbilityIndex = 0;
                        }
                    }
                    if (isAiTick)
                    {
                        this.optimalAttackPosition = this.GetAbilityOptimalAttackPos();
                        if (!this._doingAction)
                            this.TryGoToOptimalAttackRange();
                    }
                    this._isInAttackBounds = this.InAttackBounds();
                    if (this._isInAttackBounds && this.currentAbility != null && !this._doingAction)
                    {
                        bool isPreventedByReaperSpecial = false;
                        // For def id 20, the player's ReaperCanNotVanish attribute blocks the
                        // ability and restarts its cooldown instead.
                        if (monsterDef.id == 20 && targetPlayer.GetAttributeValue(Attrib.ReaperCanNotVanish) > 0.0)
                        {
                            isPreventedByReaperSpecial = true;
                        }
                        if (!isPreventedByReaperSpecial)
                        {
                            this.Attack(MonsterAttackType.Ability);
                        }
                        else
                        {
                            this._abilityAttackTimer = this.currentAbility.abilityAttackRate;
                        }
                    }
                    this.GoToAttackPos(dt);
                    break;
                case MonsterStateAction.Converse:
                case MonsterStateAction.Sleep:
                case MonsterStateAction.Work:
                    break;
                case MonsterStateAction.Surprised:
                    this.PlayActionAnimation("surprise");
                    break;
                case MonsterStateAction.Wake:
                    this.PlayActionAnimation("wake");
                    break;
                case MonsterStateAction.Happy:
                    this.DoingAction = this.TryPlayAnimation("happy", new Action(this.DoneDoingAction), false);
                    break;
                case MonsterStateAction.RunAway:
                    if (!this._doingAction)
                    {
                        // A zero optimalAttackPosition is used as "no target yet", so the escape
                        // point is picked at once on entering this action.
                        if (isAiTick || this.optimalAttackPosition == Vector2.zero)
                        {
                            this.optimalAttackPosition = this.GetRunAwayPos();
                            this.GoTo((Vector3)this.optimalAttackPosition);
                        }
                        if (!this.onPath)
                        {
                            this.GoToAttackPos(dt);
                            break;
                        }
                        break;
                    }
                    break;
                case MonsterStateAction.Wander:
                    // Wandering cancels any current action every frame.
                    this.DoingAction = false;
                    if (isAiTick)
                        this.optimalAttackPosition = this.GetWanderPos();
                    this.GoToAttackPos(dt);
                    break;
            }
            this.lastStateAction = action;
        }

        public void TryForSpecial()
        {
            switch (this.monsterDef.id)
            {
                case 20:
                    int maxTierSum = 5;
                    this.genericMonsterCollection.Clear();
                    // Only monsters of equal or lower tier qualify. They are taken greedily in
                    // list order while their tier sum stays at 5 or less. Tiers 3, 3, 1 keep 3 and
                    // 1; tiers 2, 2, 3 keep 2 and 2.
                    if (ActorFactory.TryGetActiveMonsterCollection(ref this.genericMonsterCollection, (Predicate<Monster>)(x => x.monsterDef.id != 20 && (int)x.monsterDef.tier <= (int)this.monsterDef.tier)))
                    {
                        int num = 0;
                        for (int index = 0; index < this.genericMonsterCollection.Count; ++index)
                        {
                            Monster monster = this.genericMonsterCollection[index];
                            int tier = (int)this.genericMonsterCollection[index].monsterDef.tier;
                            if (num + tier <= maxTierSum)
                            {
                                num += tier;
                            }
                            else
                            {
                                this.genericMonsterCollection.RemoveAt(index);
                                --index;
                            }
                        }
                        if (this.genericMonsterCollection.Count > 0)
                        {
                            this.inSpecial = true;
                            this.StartCoroutine(this.ReaperSpecialCR());
                        }
                    }
                    break;
                case 107:
                case 108:
                    this.inSpecial = true;
                    this.StartCoroutine(this.DragonSpecialCR());
                    break;
            }
            // The cooldown starts only if a special actually began.
            if (!this.inSpecial)
                return;
            this.specialCooldown = this.monsterDef.specialData.cooldown;
        }

        private IEnumerator ReaperSpecialCR()
        {
            MonsterSpecialData data = this.monsterDef.specialData;
            bool startVortex = false;
            bool atLocation = false;
            bool consumeTimerOn = false;
            bool canConsume = true;
            float consumeTime = 3f;
            List<GenEffect> flames = new List<GenEffect>();
            GenEffect vortex = (GenEffect)null;
            this.TryPlayAnimation("walk", (Action)null, false);
            // The loop runs until this monster dies or every target has died. After the consume
            // step kills them, the next pass removes them and ends the loop.
            while (this.IsAlive() && this.genericMonsterCollection.Count > 0)
            {
                float finalProgress;
                this.optimalAttackPosition = (Vector2)this.currentSection.PosOnPathFromWorldPos(new Vector3(0.0f, this.targetPlayer.transform.position.y + data.mainPosition.y), LanePosition.CenterLane, out finalProgress);
                float moveSpeed = Player.maxPlayerSpeed * Game.dt;
                this.AddMoveToForce((Vector3)this.optimalAttackPosition, moveSpeed, 0.0f);
                for (int i = 0; i < this.genericMonsterCollection.Count; ++i)
                {
                    Monster monster = this.genericMonsterCollection[i];
                    if (!monster.IsAlive())
                    {
                        this.genericMonsterCollection.RemoveAt(i);
                        --i;
                    }
                }
                if (this.genericMonsterCollection.Count > 0)
                {
                    if (!atLocation && this.InOptimalAttackRange())
                    {
                        atLocation = true;
                        this.TryPlayAnimation("specialStart", (Action)(() =>
                        {
                            this.TryPlayAnimation("specialCycle", (Action)null, false);
                            startVortex = true;
                        }), false);
                    }
                    // startVortex is set by the clip callback. The vortex and flames are created
                    // once on the next pass, and the flag is then cleared.
                    if (startVortex)
                    {
                        vortex = Game.CreateGenEffect(Vector2.zero, GenEffectType.ReaperVortex, -1, (Transform)null, 1f, (Action)null, false, false);
                        vortex.OnStartIdle = (Action)(() =>
                        {
                            consumeTimerOn = true;
                            vortex.OnStartIdle = (Action)null;
                        });
                        for (int i = 0; i < this.genericMonsterCollection.Count; ++i)
                        {
                            Monster monster = this.genericMonsterCollection[i];

                            GenEffect flame = Game.CreateGenEffect(Vector2.zero, GenEffectType.PhantomFlame, -1, (Transform)null, 1f, (Action)null, false, false);
                            flame.transform.SetParent(monster.transform);
                            flame.transform.localPosition = (Vector3)data.offset1;
                            flames.Add(flame);
                            monster.currentAIType = MonsterAIType.None;
                            monster.TryPlayAnimation("idle", (Action)null, false);
                        }
                        startVortex = false;
                    }
                    if (consumeTimerOn)
                        consumeTime -= Game.dt;
                    // Consumption happens 3 seconds after the vortex goes idle. The targets'
                    // remaining HP is summed before they are killed and healed back onto this
                    // monster.
                    if (canConsume && (double)consumeTime <= 0.0)
                    {
                        for (int i = 0; i < flames.Count; ++i)
                            flames[i].Kill();
                        float amount = 0.0f;
                        for (int i = 0; i < this.genericMonsterCollection.Count; ++i)
                        {
                            Monster monster = this.genericMonsterCollection[i];
                            amount += monster.attributes.GetAttributeValue(Attrib.CurrentHealth);
                            monster.InstaKill();
                        }

                        vortex.Kill();
                        this.HealHP(amount, true);
                        canConsume = false;
                    }
                }
                yield return (object)null;
            }
            // If the special ended before consuming, the effects are removed and the targets get
            // back their def's AI.
            if (canConsume)
            {
                for (int i = 0; i < flames.Count; ++i)
                {
                    if ((UnityEngine.Object)flames[i] != (UnityEngine.Object)null)
                        flames[i].Kill();
                }
                if ((UnityEngine.Object)vortex != (UnityEngine.Object)null)
                    vortex.Kill();
                for (int i = 0; i < this.genericMonsterCollection.Count; ++i)
                {
                    Monster monster = this.genericMonsterCollection[i];
                    if ((UnityEngine.Object)monster != (UnityEngine.Object)null)
                        monster.currentAIType = monster.monsterDef.aiType;
                }
            }
            this.inSpecial = false;
            this.DoingAction = false;
        }

        private IEnumerator DragonSpecialCR()
        {
            bool startedCycle = false;
            this.TryPlayAnimation("specialStart", (Action)(() =>
            {
                this.TryPlayAnimation("specialCycle", (Action)null, false);
                startedCycle = true;
            }), false);
            // Waits for specialStart to hand over to specialCycle, then holds for
            // specialData.cycleTime with Game.NotPaused as the condition.
            while (!startedCycle)
                yield return (object)null;
            yield return (object)new WaitUntil(this.monsterDef.specialData.cycleTime, new Func<bool>(Game.NotPaused));
            this.TryPlayAnimation("specialEnd", (Action)(() =>
            {
                this.inSpecial = false;
                this.DoingAction = false;
                this.TryPlayAnimation("idle", (Action)null, false);
            }), false);
        }

        public void TryForSummoningSequence()
        {
            switch (this.monsterDef.summonCycle)
            {
                case MonsterSummon.ReaperSummon:
                    if (this.companions == null)
                        this.companions = new Monster[2];
                    // The sequence needs two other monsters with the same def, within 3 units and
                    // free of summons, cooldowns and control effects. Only one sequence per summon
                    // type may run at a time. StopAllCoroutines also ends any path coroutine on
                    // all three.
                    if (ActorFactory.TryGetActiveMonsterCollection(this.companions, (Predicate<Monster>)(x => x.monsterDef.id == this.monsterDef.id && x.GetInstanceID() != this.GetInstanceID() && !x.inSummonCycle && (!x.positionContrained && !x.inSolarFlare) && (!x.isPlayingInstantKOEffect && (double)x.summonCooldown <= 0.0) && (double)Vector3.Distance(x.transform.position, this.transform.position) < 3.0)) && !ActorFactory.currentMonsterSummonSequences.Contains(this.monsterDef.summonCycle))
                    {
                        ActorFactory.currentMonsterSummonSequences.Add(this.monsterDef.summonCycle);
                        this.inSummonCycle = true;
                        this.onPath = false;
                        this.DoingAction = false;
                        this.StopAllCoroutines();
                        for (int i = 0; i < this.companions.Length; ++i)
                        {
                            Monster monster = this.companions[i];
                            monster.DoingAction = false;
                            monster.inSummonCycle = true;
                            monster.onPath = false;
                            monster.StopAllCoroutines();
                        }
                        this.StartCoroutine(this.ReaperSummonSequenceCR());
                    }
                    break;
            }
        }

        private IEnumerator ReaperSummonSequenceCR()
        {
            var data = Game.Def.summonSequenceData;
            var playerT = this.targetPlayer.transform;
            bool interupted = false;
            bool movingToSummonPos = true;
            bool lightingFlames = false;
            bool finalWait = false;
            float finalWaitTime = 2.5f;
            int numFlamesLit = 0;
            int lightingFlameCount = 0;
            float reaperSpawnDelay = 1f;
            float curReaperSpawnDelay = 0f;
            Vector3 posOnLane = Vector3.zero;
            Vector3 topMidPos = Vector3.zero;
            Vector3 botLeft = Vector3.zero;
            Vector3 botRight = Vector3.zero;
            GenEffect[] flames = new GenEffect[3];
            GenEffect summonCircle = (GenEffect)null;
            this.TryPlayAnimation("walk", (Action)null, false);
            this.companions[0].TryPlayAnimation("walk", (Action)null, false);
            this.companions[1].TryPlayAnimation("walk", (Action)null, false);
            while (!interupted)
            {
                if ((UnityEngine.Object)this.currentSection != (UnityEngine.Object)null)
                {
                    // Any participant dying, losing its summon flag or being controlled interrupts
                    // the sequence.
                    if (!this.IsAlive() || this.companions.Length != 2)
                        interupted = true;
                    for (int i = 0; i < this.companions.Length; ++i)
                    {
                        Monster monster = this.companions[i];
                        if ((UnityEngine.Object)monster == (UnityEngine.Object)null || !monster.inSummonCycle || (!monster.IsAlive() || monster.positionContrained || (monster.isPlayingInstantKOEffect || monster.inSolarFlare)))
                        {
                            interupted = true;
                            break;
                        }
                    }
                    if (interupted)
                        break;
                    posOnLane = new Vector3(playerT.position.x, playerT.position.y + data.mainYOffsetTop);
                    float finalProgress;
                    topMidPos = this.currentSection.PosOnPathFromWorldPos(posOnLane, LanePosition.CenterLane, out finalProgress);
                    // The leader takes the top of a triangle on the centre lane ahead of the
                    // player, with the two companions below it to the left and right.
                    botLeft = new Vector3(topMidPos.x - data.companionOffset.x, topMidPos.y - data.companionOffset.y);
                    botRight = new Vector3(topMidPos.x + data.companionOffset.x, topMidPos.y - data.companionOffset.y);
                    float moveSpeed = Player.maxPlayerSpeed * Game.dt;
                    this.AddMoveToForce(topMidPos, moveSpeed, 0.0f);
                    this.companions[0].AddMoveToForce(botLeft, moveSpeed, 0.0f);
                    this.companions[1].AddMoveToForce(botRight, moveSpeed, 0.0f);
                    if ((UnityEngine.Object)summonCircle != (UnityEngine.Object)null)
                        summonCircle.transform.localPosition = new Vector3(0.0f, data.circleYOffset);
                    if (movingToSummonPos)
                    {
                        int num = 0;
                        // Flames start only once all three monsters are within 0.01 of their
                        // spots.
                        if (Vector3.Distance(this.Position, topMidPos) < 0.01f)
                            ++num;
                        if (Vector3.Distance(this.companions[0].Position, botLeft) < 0.01f)
                            ++num;
                        if (Vector3.Distance(this.companions[1].Position, botRight) < 0.01f)
                            ++num;
                        if (num == 3)
                        {
                            movingToSummonPos = false;
                            lightingFlames = true;
                        }
                    }
                    if (lightingFlames)
                    {
                        // Each flame waits for the previous flame's callback. lightingFlameCount
                        // is advanced when a flame is requested and numFlamesLit when it appears,
                        // so only one request is ever outstanding.
                        if (lightingFlameCount == 0 && numFlamesLit == 0)
                        {
                            ++lightingFlameCount;
                            this.LightFireFunction((Monster)this, 0.0f, (Action)(() =>
                            {
                                flames[0] = Game.CreateGenEffect((Vector2)new Vector3(this.transform.position.x, this.transform.position.y + data.flameYOffset), GenEffectType.PhantomFlame, -1, (Transform)null, 1f, (Action)null, false, false);
                                flames[0].transform.SetParent(this.transform, true);
                                ++numFlamesLit;
                            }));
                        }
                        else if (lightingFlameCount == 1 && numFlamesLit == 1)
                        {
                            ++lightingFlameCount;
                            this.LightFireFunction(this.companions[0], 0.0f, (Action)(() =>
                            {
                                flames[1] = Game.CreateGenEffect((Vector2)new Vector3(this.companions[0].transform.position.x, this.companions[0].transform.position.y + data.flameYOffset), GenEffectType.PhantomFlame, -1, (Transform)null, 1f, (Action)null, false, false);
                                flames[1].transform.SetParent(this.companions[0].transform, true);
                                ++numFlamesLit;
                            }));
                        }
                        else if (lightingFlameCount == 2 && numFlamesLit == 2)
                        {
                            ++lightingFlameCount;
                            this.LightFireFunction(this.companions[1], 0.0f, (Action)(() =>
                            {
                                flames[2] = Game.CreateGenEffect((Vector2)new Vector3(this.companions[1].transform.position.x, this.companions[1].transform.position.y + data.flameYOffset), GenEffectType.PhantomFlame, -1, (Transform)null, 1f, (Action)null, false, false);
                                flames[2].transform.SetParent(this.companions[1].transform, true);
                                ++numFlamesLit;
                                summonCircle = Game.CreateGenEffect((Vector2)Vector3.zero, GenEffectType.SummonCircle, -1, (Transform)null, 1f, (Action)null, false, false);
                                summonCircle.transform.SetParent(this.transform, false);
                                summonCircle.transform.localPosition = new Vector3(0.0f, data.circleYOffset);
                                lightingFlames = false;
                            }));
                        }
                    }
                    if (numFlamesLit == 3 && !finalWait)
                    {
                        // One second after the third flame, the summoned monster appears at the
                        // highest of the three levels and inherits disableRewards. The sequence
                        // then ends 2.5 seconds later.
                        if ((double)curReaperSpawnDelay >= (double)reaperSpawnDelay)
                        {
                            summonCircle.Kill();
                            int num = Mathf.Max(this.level, this.companions[0].level, this.companions[1].level);
                            ActorFactory.CreateMonster(Game.Def.MonsterDefs.GetDefOfId(20), num, this.spawnedAreaId, new Vector3(topMidPos.x, topMidPos.y - data.reaperYOffset), (MonsterStateDef)null, true, this.disableRewards, -1);
                            finalWait = true;
                        }
                        else
                            curReaperSpawnDelay += Game.dt;
                    }
                    if (finalWait)
                    {
                        finalWaitTime -= Game.dt;
                        if ((double)finalWaitTime <= 0.0)
                            break;
                    }
                }
                yield return (object)null;
            }
            // Cooldowns are set for all three monsters whether the sequence finished or was
            // interrupted.
            this.inSummonCycle = false;
            this.summonCooldown = this.monsterDef.summonCooldown;
            for (int i = 0; i < flames.Length; ++i)
            {
                if ((UnityEngine.Object)flames[i] != (UnityEngine.Object)null)
                    flames[i].Kill();
            }
            for (int i = 0; i < this.companions.Length; ++i)
            {
                Monster monster = this.companions[i];
                if ((UnityEngine.Object)monster != (UnityEngine.Object)null)
                {
                    monster.inSummonCycle = false;
                    monster.summonCooldown = this.monsterDef.summonCooldown;
                }
            }
        }

        /// <summary>
        /// The callback is skipped if the monster has left the summon cycle by the time the delay
        /// ends. onFinished is cleared after the callback so it cannot fire again.
        /// </summary>
        public void LightFireFunction(Monster monster, float delay, Action callback)
        {
            Game.DelayedFunction((Action)(() =>
            {
                if (!monster.inSummonCycle)
                    return;
                monster.TryPlayAnimations("specialStart", "specialCycle", (Action)(() =>
                {
                    if (callback == null)
                        return;
                    callback();
                    monster.tinyAnimator.onFinished = (Action)null;
                }));
            }), delay);
        }

        /// <summary>
        /// Targets more than 10 units away are ignored. In multithreaded mode, a request made while
        /// every worker is busy is dropped, not queued.
        /// </summary>
        public void GoTo(Vector3 goTo)
        {
            if ((double)Vector3.Distance(this.Position, goTo) > 10.0)
                return;
            this.target = goTo;
            this.target.z = this.transform.position.z;
            if (Game.Def.astarSettings.multiThreaded && AStar.currentThreadCount < Game.Def.astarSettings.coreCount)
                AStar.RequestPath(new PathRequest(this.Position, this.target, this.gameObject, new Action<Vector3[], bool>(this.OnPathFound)));
            else
            {
                if (Game.Def.astarSettings.multiThreaded)
                    return;
                AStar.RequestPath(this.Position, this.target, this.gameObject, new Action<Vector3[], bool>(this.OnPathFound));
            }
        }

        public Coroutine InstaGoTo(Vector3 goTo)
        {
            return this.StartCoroutine(this.InstaGoToCR(new Vector3[1] { goTo }));
        }

        public Coroutine InstaGoTo(Vector3[] goToPoints)
        {
            return this.StartCoroutine(this.InstaGoToCR(goToPoints));
        }

        /// <summary>
        /// The points are used directly as a path, with no pathfinding. The coroutine finishes when
        /// FollowPathCR clears currentPathRoutine.
        /// </summary>
        private IEnumerator InstaGoToCR(Vector3[] wayPoints)
        {
            this.OnPathFound(wayPoints, true);
            while (this.currentPathRoutine != null)
                yield return (object)null;
        }

        /// <summary>
        /// Within 1 unit of the chosen spot counts as in range.
        /// </summary>
        public bool InOptimalAttackRange()
        {
            return (double)Vector3.Distance(this.Position, (Vector3)this.optimalAttackPosition) <= 1.0;
        }

        public bool InAttackBounds()
        {
            return this.attackBounds.Contains(this.Position);
        }

        /// <summary>
        /// A successful path is ignored while an action is in progress. An empty successful path
        /// counts as already finished. On an inactive object, the path is stored but no coroutine
        /// starts.
        /// </summary>
        public void OnPathFound(Vector3[] newPath, bool pathSuccessful)
        {
            if (this.OnPathSuccess != null)
                this.OnPathSuccess(pathSuccessful);
            if (pathSuccessful && !this._doingAction)
            {
                if (newPath.Length >= 1)
                {
                    if ((UnityEngine.Object)this.bossHandler == (UnityEngine.Object)null)
                        this.TryPlayAnimation("walk", (Action)null, this.moveLeftAnimFlipOnX);
                    this.path = newPath;
                    if (!this.gameObject.activeSelf)
                        return;
                    this.StopPathing();
                    this.currentPathRoutine = this.StartCoroutine("FollowPathCR");
                }
                else
                {
                    if (this.OnFinishedPath == null)
                        return;
                    this.OnFinishedPath();
                }
            }
            else
            {
                if (this.gameObject.activeSelf)
                    this.StopPathing();
                this.path = (Vector3[])null;
            }
        }

        public bool FinishPath()
        {
            bool flag = false;
            if (this.OnFinishedPath != null)
            {
                this.OnFinishedPath();
                flag = true;
            }
            return flag;
        }

        public IEnumerator FollowPathCR()
        {
            if (this.path.Length > 0)
            {
                this.onPath = true;
                TT_DelegateExtension.SafeInvoke(this.OnStartedPath);
                this.pathIndex = 0;
                Vector3 currentWaypoint = this.path[0];
                while (true)
                {
                    // A waypoint counts as reached within 0.1 units. The step toward the next
                    // waypoint is made in the same frame.
                    if ((double)Vector2.Distance((Vector2)this.Position, (Vector2)currentWaypoint) < 0.100000001490116)
                    {
                        ++this.pathIndex;
                        if (this.pathIndex >= this.path.Length)
                        {
                            this.onPath = false;
                            TT_DelegateExtension.SafeInvoke(this.OnFinishedPath);
                            this.currentPathRoutine = (Coroutine)null;
                            yield break;
                        }
                    }
                    currentWaypoint = this.path[this.pathIndex];
                    currentWaypoint.z = this.transform.position.z;
                    this.AddMoveToForce(currentWaypoint, this.GetMoveSpeed(this._dt), 0.0f);
                    yield return (object)new UnityEngine.WaitWhile(new Func<bool>(Game.IsPaused));
                }
            }
            TT_DelegateExtension.SafeInvoke(this.OnFinishedPath);
            this.currentPathRoutine = (Coroutine)null;
        }

        private void OnAnimationFinished(string animationName, string animationKeyName)
        {
            if (animationKeyName == "appear")
            {
                this.appearing = false;
                this.TryPlayAnimation("idle", (Action)null, false);
            }
            else
            {
                // After a melee or ability clip, the monster enters a wander phase. Melee cooldown
                // starts, a random wander time is set, a new wander point is picked and the
                // current ability is cleared.
                if (animationKeyName == "meleeattack" || animationKeyName == "meleeattack2" || (animationKeyName == "meleeattackdamaged" || animationKeyName == "meleeattack2damaged") || (animationKeyName == "ability_0" || animationKeyName == "ability_1"))
                {
                    this._meleeAttackTimer = this.monsterDef.meleeAttackRate;
                    this._wanderTimer = UnityEngine.Random.Range(this.monsterDef.wanderMinTime, this.monsterDef.wanderMaxTime);
                    this.optimalAttackPosition = this.GetWanderPos();
                    if (this.currentAbility != null)
                        this.currentAbility = (MonsterAbilityData)null;
                }
                if (animationKeyName == "rangeattack" || animationKeyName == "rangeattackdamaged")
                    this.ResetRangedAttackTimer();
                if (animationKeyName == "ability_0")
                    this._abilityAttackTimer = this.anims.ability_0.abilityAttackRate;
                else
                {
                    if (!(animationKeyName == "ability_1"))
                        return;
                    this._abilityAttackTimer = this.anims.ability_1.abilityAttackRate;
                }
            }
        }

        /// <summary>
        /// Ranged timers may be randomised between half and the full rate: a rate of 4 gives 2 to
        /// 4. This is also called at spawn, so ranged monsters do not fire immediately.
        /// </summary>
        public void ResetRangedAttackTimer()
        {
            if (!((UnityEngine.Object)this.anims != (UnityEngine.Object)null))
                return;
            float rangedAttackRate = this.anims.rangedData.rangedAttackRate;
            this._rangedAttackTimer = this.anims.rangedData.randomizeAttackRate ? UnityEngine.Random.Range(rangedAttackRate / 2f, rangedAttackRate) : rangedAttackRate;
        }

        /// <summary>
        /// The ranged check allows AP exactly equal to the cost.
        /// </summary>
        public bool CanUseRangedAttack()
        {
            return this._rangedAttackTimer <= 0.0 && this.CurAP >= this.anims.rangedData.apCostPerUse;
        }

        private void OnAnimationEnterFrame(TinyAnimationClip clip, TinyAnimationFrame frame, int frameIndex)
        {
            if (Game.state != GameState.Playing)
                return;
            // A frame can override the attack circle. A radius of 0 or a zero offset means the def
            // defaults are used.
            if (frame.colliderRadius > 0.0)
                this._currentAttackRadius = frame.colliderRadius;
            else
                this._currentAttackRadius = this.monsterDef.offsets.attackRadius;
            if (frame.colliderOffset != Vector2.zero)
                this._currentAttackOffset = frame.colliderOffset;
            else
                this._currentAttackOffset = this.monsterDef.offsets.attackCircleOffset;
            // Frame data names a method called through SendMessage, so public methods here such as
            // EnableAttack or ProjectileShoot can be driven from clips. On bosses, enter-frame
            // messages go to bossHandler, but exit-frame messages always go to this monster.
            string stringValue = frame.enterData.stringValue;
            if (string.IsNullOrEmpty(stringValue))
                return;
            if (this.IsBoss)
                this.bossHandler.SendMessage(stringValue, SendMessageOptions.DontRequireReceiver);
            else
                this.SendMessage(stringValue, SendMessageOptions.DontRequireReceiver);
        }

        private void OnAnimationExitFrame(TinyAnimationClip clip, TinyAnimationFrame frame, int frameIndex)
        {
            if (Game.state != GameState.Playing)
                return;
            string stringValue = frame.exitData.stringValue;
            if (string.IsNullOrEmpty(stringValue))
                return;
            this.SendMessage(stringValue, SendMessageOptions.DontRequireReceiver);
        }

        public void PlayActionAnimation(string animation)
        {
            this.DoingAction = this.TryPlayAnimation(animation, new Action(this.DoneDoingAction), false);
        }

        public bool TryPlayAnimations(string animation1, string animation2, Action callback = null)
        {
            return this.TryPlayAnimation(animation1, (Action)(() => this.TryPlayAnimation(animation2, callback, false)), false);
        }

        public void TryPlayAnimations(string animation1, string animation2, string animation3, Action callback)
        {
            this.TryPlayAnimation(animation1, (Action)(() => this.TryPlayAnimation(animation2, (Action)(() => this.TryPlayAnimation(animation3, callback, false)), false)), false);
        }

        /// <summary>
        /// With a broken shield, a "damaged" variant is preferred when it exists. If the clip
        /// cannot start, the callback runs immediately. That is why "DoingAction =
        /// TryPlayAnimation(..., DoneDoingAction)" ends up false. A successful start replaces any
        /// earlier onFinished callback.
        /// </summary>
        public bool TryPlayAnimation(string animationKey, Action callBack = null, bool flipOnX = false)
        {
            if ((UnityEngine.Object)this.anims != (UnityEngine.Object)null && this.anims.hasBlock && (this.IsShieldBroken && this.tinyAnimator.HasClip(animationKey + "damaged")))
                animationKey = animationKey + "damaged";
            TinyAnimationClip animationClip;
            bool flag = this.tinyAnimator.PlayAnimationName(animationKey, out animationClip, false, 1f, flipOnX, false, false);

            if (!flag)
            {
                if (callBack != null)
                    callBack();
            }
            else
                this.tinyAnimator.onFinished = callBack;
            return flag;
        }

        public void ClearQueueAnimation()
        {
            this.tinyAnimator.ClearQueued();
        }

        public void EnableAttack()
        {
            // Nothing happens if the player is protected or out of reach. An equipped perk can
            // turn the hit into a dodge.
            if (this.targetPlayer.CollisionWithProtection(this) || !this.WillDoMeleeDmgToPlayer())
                return;
            bool flag = false;
            CharacterClassInst currentClassInst = PlayerManager.CurrentClassInst;
            for (int index = 0; index < Singleton<Game>.instance.currentGear.Count; ++index)
            {
                GearInstance gearInstance = Singleton<Game>.instance.currentGear[index];
                if (gearInstance.IsEquipped(currentClassInst))
                {
                    for (int i = 0; i < gearInstance.perkDefs.Count; ++i)
                    {
                        GearPerkDef perkDef = gearInstance.perkDefs[i];
                        bool ok;
                        perkDef.HandleOnMonsterWillDoMeleeDamage(gearInstance, this, out ok);
                        if (ok)
                            flag = true;
                    }
                }
            }
            if (flag)
            {
                string currentAnimation = Game.player.Body_TinyAnimator.CurrentAnimation;
                if (currentAnimation == "Run" || currentAnimation == "Idle")
                    Game.player.PlayAnimation("dodge", true, 1f);
                Game.AddDebugMessage("Dodge", true);
            }
            else
            {
                // Status effects apply only if the player actually took damage.
                if (!this.targetPlayer.TakeDamage(this.GetDamage(), (Action)null))
                {
                    return;
                }

                if (this.monsterDef.meleeAttack1StatusEffect != StatusEffectType.None && this._currentMeleeAttackIndex == 0 && (Utils.Random.PassesRandomRoll(this.monsterDef.statusEffect1Chance) && !this.inSpecial))
                {
                    // Effect level is the monster level times the def modifier, at least 1, then
                    // truncated. Level 7 with a modifier of 0.5 gives 3.
                    this._meleeStatusEffect1 = new StatusEffect(this.monsterDef.meleeAttack1StatusEffect, (Actor)this, (int)Mathf.Max((float)this.level * this.monsterDef.statusEffect1LevelMod, 1f), false);
                    this.targetPlayer.AddStatusEffect(this._meleeStatusEffect1);
                }
                else if (this.monsterDef.meleeAttack2StatusEffect != StatusEffectType.None && this._currentMeleeAttackIndex == 1 && (Utils.Random.PassesRandomRoll(this.monsterDef.statusEffect2Chance) && !this.inSpecial))
                {
                    this._meleeStatusEffect2 = new StatusEffect(this.monsterDef.meleeAttack2StatusEffect, (Actor)this, (int)Mathf.Max((float)this.level * this.monsterDef.statusEffect2LevelMod, 1f), false);
                    this.targetPlayer.AddStatusEffect(this._meleeStatusEffect2);
                }
                // During a special, its own status effect is added on top of any melee effect.
                if (!this.inSpecial || this.monsterDef.specialData.statusEffectType == StatusEffectType.None)
                    return;
                this.targetPlayer.AddStatusEffect(new StatusEffect(this.monsterDef.specialData.statusEffectType, (Actor)this, this.monsterDef.specialData.statusEffectLevel, false));
            }
        }

        public void CantHitOn()
        {
            this.invisible = true;
        }

        public void CantHitOff()
        {
            this.invisible = false;
        }

        /// <summary>
        /// Heals a random living, damaged monster whose def id is not 2, by the value of ability 0.
        /// </summary>
        public void ShamanHeal()
        {
            if (ActorFactory.currentOnScreenMonsters.Count <= 0)
                return;
            Monster monster = ActorFactory.RandomActiveMonsterOnScreen((Predicate<Monster>)(x => x.monsterDef.id != 2 && x.IsAlive() && (double)x.CurHP < (double)x.MaxHP));
            if (!((UnityEngine.Object)monster != (UnityEngine.Object)null))
                return;
            monster.HealHP(this.GetAbilityValue(0), true);
        }

        public void RangedBuddyAttack()
        {
            if (this.buddies.Count <= 0)
                return;
            for (int index = 0; index < this.buddies.Count; ++index)
            {
                Monster buddy = this.buddies[index];
                if (buddy.IsAlive())
                    buddy.Attack(MonsterAttackType.Ranged);
            }
        }

        public void ProjectileShoot()
        {
            Game.CreateEnemyProjectile(this.transform.position, this);
        }
    }
}
