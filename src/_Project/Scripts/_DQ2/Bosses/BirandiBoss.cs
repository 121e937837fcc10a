/*
 * Runs one boss fight: a set of states picks what the boss does, and EnteredState turns each state
 * into movement, animation and attacks. Summon states walk home, play a start clip and then hand a
 * coroutine to StartCasting. CastingSequenceCR runs that coroutine and returns to idle unless a
 * stun has taken over. The flags inSummonSequence and playerHaltedShroud link these coroutines
 * with state changes and with boomerang hits from OnTakeDamage. movingHazards and the animal
 * alters are ticked every frame by Tick, and they are cleared or killed on player death, boss
 * death and init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PRIDALIN;
using CALNEVEL.Utils;

namespace CALNEVEL
{
    public class BirandiBoss : BossHandler
    {
        /// <summary>
        /// Filled in OnInit by casting bossDef.additionalBossData, so it stays null if that asset
        /// is of another type.
        /// </summary>
        public BirandiData data;

        #region Variable Stuff
        /// <summary>
        /// Numeric ids passed to SetStateToSpecific and compared against currentState.stateId.
        /// EnteredState switches on state names instead, so the two sets have to name the same
        /// states.
        /// </summary>
        private const int IDLE_CALM_ID = 0;
        private const int IDLE_MAD_ID = 1;

        private const int DEATH_ID = 99;
        private const int RETREAT_ID = 5;
        private const int BEAR_SHROUD_ID = 6;
        private const int WARG_SHROUD_ID = 7;
        private const int ZU_SHROUD_ID = 8;
        private const int STUNNED_LARGE_ID = 14;
        private const int STUNNED_SMALL_ID = 15;

        private const string IDLE_CALM = "birandi_idle";
        private const string IDLE_MAD = "birandi_idle2";
        private const string WALK = "birandi_run";
        private const string AXE_SWIPE = "birandi_axe_swipe";
        private const string BEAST_SWING = "birandi_beast_swing";
        private const string BLOCK = "birandi_block";
        private const string CATCH = "birandi_catch";
        private const string DEATH = "birandi_death";
        private const string JUMP = "birandi_jump";
        private const string OVERHEAD_SMASH = "birandi_overhead_smash";
        private const string SIT = "birandi_sit";
        private const string STAND = "birandi_stand";
        private const string SUMMON_START = "birandi_summon_start";
        private const string SUMMON_LOOP = "birandi_summon_loop";
        private const string THROW = "birandi_throw";
        private const string THROW_IDLE = "birandi_throw_idle";
        private const string DEATH_END = "birandi_death_end";
        private const string LAUGH_START = "birandi_laugh_start";
        private const string LAUGH_LOOP = "birandi_laugh_loop";
        private const string STUNNED = "birandi_stunned";

        /// <summary>
        /// Every clip this boss may play. LoadInTinyAnimatorClips registers them from the boss
        /// definition's clip holder.
        /// </summary>
        private readonly string[] CLIP_NAMES = new string[]
        {
            IDLE_CALM, IDLE_MAD, WALK, AXE_SWIPE, BEAST_SWING, BLOCK, CATCH, DEATH, JUMP, OVERHEAD_SMASH, SIT, STAND, SUMMON_START, SUMMON_LOOP, THROW, THROW_IDLE, DEATH_END, LAUGH_START, LAUGH_LOOP, STUNNED
        };
        private readonly string[] PREVIEW_SEQUENCE = new string[]
        {
            IDLE_CALM, IDLE_MAD, AXE_SWIPE, IDLE_MAD, OVERHEAD_SMASH, IDLE_CALM, SUMMON_START, SUMMON_LOOP, BEAST_SWING
        };

        private readonly string[] TAUNT_SEQUENCE = new string[]
        {
            LAUGH_START, LAUGH_LOOP
        };

        /// <summary>
        /// Lanes of spawned hazards. SpawnHazardsCR appends to this list, Tick advances it, and
        /// player death, boss death or a spawn cut short by a death kill it as a whole.
        /// </summary>
        public List<MovingHazard> movingHazards = new List<MovingHazard>();

        /// <summary>
        /// Filled by AnimalAlter.Create in IntroCR with one alter per animal. The shroud states
        /// look up their alter here and give up when it is missing.
        /// </summary>
        public Dictionary<AnimalAlter.Animal, AnimalAlter> animalDic = new Dictionary<AnimalAlter.Animal, AnimalAlter>();
        public List<AnimalAlter> allAlters = new List<AnimalAlter>();

        /// <summary>
        /// Clip indices on a buff-face effect, used with PlayClipIndex in ShroudSummonSequenceCR.
        /// </summary>
        public const int FACE_ANIM_START_IDLE = 0;
        public const int FACE_ANIM_END        = 1;
        public const int FACE_ANIM_CANCEL     = 2;
        public const int FACE_ANIM_ACTIVATE   = 3;
        public const int FACE_ANIM_ACTIVE_IDLE     = 4;

        /// <summary>
        /// One row per phase, picked by currentPhaseIndex through ClampedElement. Each entry is the
        /// number of feathers fired in one spurt, so a phase-0 pass fires 4, 3, 4 and 4 feathers,
        /// and the last row adds a fifth spurt of 2.
        /// </summary>
        public readonly int[][] featherSpurtAmounts = new int[][]
        {
            new int[] {4, 3, 4, 4},
            new int[] {4, 3, 4, 4},
            new int[] {4, 3, 4, 4},
            new int[] {4, 3, 4, 4},
            new int[] {4, 3, 4, 4, 2}
        };

        public GenEffect zuBird;
        public GenEffect zuEffect;

        /// <summary>
        /// Set by a boomerang hit or a destroyed alter, and reset at the start of each shroud
        /// countdown. Ends that countdown early.
        /// </summary>
        public bool playerHaltedShroud = false;
        /// <summary>
        /// True only between the summon start clip ending and the cast finishing. EnteredState
        /// clears it on every state change, so a stun or other new state leaves the pending cast
        /// unused.
        /// </summary>
        public bool inSummonSequence = false;
        #endregion

        /// <summary>
        /// Mad once HP falls to or below ONE_THIRDS_HP_RATIO. Idle clip and idle state both follow
        /// this.
        /// </summary>
        bool IsMad
        {
            get
            {
                return monster != null && monster.CurrentHPRatio <= ONE_THIRDS_HP_RATIO;
            }
        }
        string IdleAnim
        {
            get
            {
                return IsMad ? IDLE_MAD : IDLE_CALM;
            }
        }
        string WalkAnim
        {
            get
            {
                return IsMad ? WALK : WALK;
            }
        }

        public override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Clears summon state and hazards left from an earlier run, then starts seated. IntroCR
        /// later plays the stand clip.
        /// </summary>
        public override void OnInit()
        {
            base.OnInit();
            inSummonSequence = false;
            movingHazards.Clear();
            data = bossDef.additionalBossData as BirandiData;

            PlayAnim(SIT);
        }

        /// <summary>
        /// MegaHammer hits are never parried. Any other hit, including one with no tool, is left to
        /// the base rule.
        /// </summary>
        public override bool TryParry(DamageData damageData)
        {
            bool parry = true;
            if (damageData.toolInst != null) {
                BattleToolType type = (BattleToolType) damageData.toolInst.toolDefId;
                if (type == BattleToolType.MegaHammer) {
                    parry = false;
                }
            }
            if (parry) {
                return base.TryParry(damageData);
            }
            return parry;
        }
        /// <summary>
        /// Reacts to tool hits after the base damage step, and only while alive. A boomerang breaks
        /// a shroud cast only during a shroud state with the summon still running: it strips all
        /// three shroud effects and stuns briefly. A MegaHammer always causes the large stun.
        /// </summary>
        public override void OnTakeDamage(DamageData damageData)
        {
            base.OnTakeDamage(damageData);

            if (!died) {
                if (damageData.toolInst != null) {
                    BattleToolType type = (BattleToolType) damageData.toolInst.toolDefId;
                    switch (type) {
                        case BattleToolType.Boomerang:
                            bool shroudState = currentState != null && 
                                (currentState.stateId == BEAR_SHROUD_ID || currentState.stateId == ZU_SHROUD_ID || currentState.stateId == WARG_SHROUD_ID);
                            if (inSummonSequence && shroudState) {
                                playerHaltedShroud = true;
                                monster.RemoveStatusEffectType(StatusEffectType.WargShroud);
                                monster.RemoveStatusEffectType(StatusEffectType.ZuShroud);
                                monster.RemoveStatusEffectType(StatusEffectType.BearShroud);
                                SetStateToSpecific(STUNNED_SMALL_ID);
                            }
                        break;
                        case BattleToolType.MegaHammer:
                            SetStateToSpecific(STUNNED_LARGE_ID);
                        break;
                    }
                }                
            }
        }
        public override void OnBlockedPlayerAttack()
        {
            base.OnBlockedPlayerAttack();
        }
        /// <summary>
        /// A revived player gets room: the boss jumps back through the retreat state.
        /// </summary>
        public override void OnPlayerRevive()
        {
            SetStateToSpecific(RETREAT_ID);
        }
        /// <summary>
        /// Kills hazards and stops the current state and coroutines before taunting, so no attack
        /// keeps running over the taunt.
        /// </summary>
        public override void OnPlayerDeath()
        {
            MovingHazard.KillList(movingHazards);
            EndCurrentState();
            StopCoroutines();
            base.PlaySequence(TAUNT_SEQUENCE);
        }
        public override void OnHitInvincible()
        {
            base.OnHitInvincible();
        }
        /// <summary>
        /// Only switches to the death state. base.OnDeath is called later, at the very end of
        /// DeathSequenceCR.
        /// </summary>
        public override void OnDeath(Monster monster)
        {
            SetStateToSpecific(DEATH_ID);
        }
        public override void OnPathStarted()
        {
            if (died) { return; }
			PlayAnimationFromStart(WalkAnim);
        }

        public override void LoadInTinyAnimatorClips()
        {
            base.LoadInTinyAnimatorClips();
            monster.tinyAnimator.AddClipsIfNotNull(CLIP_NAMES, bossDef.tinyAnimationClipHolder.clips);
        }

        public override void PlayLoopingPreviewSequence()
        {
            PlayLoopingSequence(PREVIEW_SEQUENCE);
        }

        #region Intro/State Handling
        /// <summary>
        /// Shows optional dialogue, stands up, then builds the three alters that the shroud states
        /// rely on. Player input is re-enabled only after this setup.
        /// </summary>
        public override IEnumerator IntroCR()
        {
            if (bossDef.introDialogue != null) {
                yield return DialogueTreeManager.BeginNewDialogueTreeCR(bossDef.introDialogue);
            }
            yield return PlayAnim(STAND);

            // Init stuff.
            animalDic.Clear();
            AnimalAlter zuAlter   = AnimalAlter.Create(GenEffectType.Alter_Zu, AnimalAlter.Animal.Zu, data.alterClickHp, animalDic, allAlters, StatusEffectType.ZuShroud, monster);
            AnimalAlter wargAlter = AnimalAlter.Create(GenEffectType.Alter_Warg, AnimalAlter.Animal.Warg, data.alterClickHp, animalDic, allAlters, StatusEffectType.WargShroud, monster);
            AnimalAlter bearAlter = AnimalAlter.Create(GenEffectType.Alter_Bear, AnimalAlter.Animal.Bear, data.alterClickHp, animalDic, allAlters, StatusEffectType.BearShroud, monster);

            Game.playerCanUseInput = true;
        }
        /// <summary>
        /// Every entry resets inSummonSequence and stops any palette animation, so a casting red
        /// flash or unfinished summon from the previous state doesn't carry over. Most melee and
        /// summon states first walk to the player or home, and the clip plays in the arrival
        /// callback.
        /// </summary>
        public override void EnteredState(BossState state)
        {
            base.EnteredState(state);
            inSummonSequence = false;
            monster.paletteRenderer.StopPaletteAnim();

            switch (state.name)
            {
                case "IDLE_CALM":
                case "IDLE_MAD":
                    GoToRandomHomePosition(() => {
                        PlayAnim(IdleAnim);
                    });
                    break;
                case "AXE_SWIPE":
                    GoToPlayer(() => {
                        PlayAnim(AXE_SWIPE, GoToIdleState);
                    });
                    break;
                case "OVERHEAD_SMASH":
                    GoToPlayer(() => {
                        PlayAnim(OVERHEAD_SMASH, GoToIdleState);
                    });
                    break;
                case "PARRY":
                    PlayAnim(BLOCK, GoToIdleState);
                    MediumScreenShake();
                    // Knock-back moves the boss only along Y, by parryKnockBackAmount over
                    // parryKnockBackTime.
                    Game.StartCR(Coroutines.Move(monster.transform, monster.transform.position , monster.transform.position.ModY(data.parryKnockBackAmount), data.parryKnockBackTime));
                    break;
                case "RETREAT":
                    PlayAnim(JUMP, GoToIdleState);
                    // Jump back along Y with a tiny screen shake on each movement update.
                    Game.StartCR(Coroutines.Move(monster.transform, monster.transform.position , monster.transform.position.ModY(data.jumpBackAmount), data.jumpBackTime, onUpdate:TinyScreenShake));
                    break;
                case "BEAR_SHROUD":
                    // TryCastShroud ends the state itself when no alter exists, so nothing else
                    // happens in that case.
                    if (TryCastShroud(AnimalAlter.Animal.Bear)) {
                        GoToHomePos(()=> {
                            inSummonSequence = true;
                            PlayAnim(SUMMON_START, BearShroudSequence);
                        });
                    }
                    break;
                case "WARG_SHROUD":
                    if (TryCastShroud(AnimalAlter.Animal.Warg)) {
                        GoToHomePos(()=> {
                            inSummonSequence = true;
                            PlayAnim(SUMMON_START, WargShroudSequence);
                        });
                    }
                    break;
                case "ZU_SHROUD":
                    if (TryCastShroud(AnimalAlter.Animal.Zu)) {
                        GoToHomePos(()=> {
                            inSummonSequence = true;
                            PlayAnim(SUMMON_START, ZuShroudSequence);
                        });
                    }
                    break;
                case "ZU_FEATHERS":
                    GoToHomePos(()=> {
                        inSummonSequence = true;
                        PlayAnim(SUMMON_START, ZuFeathersSequence);
                    });
                    break;
                case "WARG_SPIRIT_RUSH":
                    GoToHomePos(()=> {
                        inSummonSequence = true;
                        PlayAnim(SUMMON_START, WargSummonSequence);
                    });
                    break;
                case "ZU_SPIRIT_RUSH":
                    GoToHomePos(()=> {
                        inSummonSequence = true;
                        PlayAnim(SUMMON_START, ZuSummonSequence);
                    });
                    break;
                case "BEAST_SWING":
                    GoToPlayer(() => {
                        PlayAnim(BEAST_SWING, GoToIdleState);
                    });
                    break;
                case "AXE_BOOMERANG":
                    GoToHomePos(()=> {
                        // No completion callback here. The state ends when the thrown projectile
                        // from ThrowAxe dies and the catch clip finishes.
                        PlayAnim(THROW);
                    });
                    break;
                case "STUNNED_LARGE":
                    // Both stun sizes play the same clip. The stun ids still matter to
                    // CastingSequenceCR, which won't force idle over either.
                    StunBoss(STUNNED, null);
                    break;
                case "STUNNED_SMALL":
                    StunBoss(STUNNED, null);
                    break;
                case "DEATH":
                    DeathSequence();
                    break;
            }
        }
        /// <summary>
        /// Nothing to undo on exit. Cleanup of summon flags happens on the next EnteredState.
        /// </summary>
        public override void EndedState (BossState state)
        {
        }

        #endregion

        #region Updating
        /// <summary>
        /// Hazards and alters are advanced only while the game isn't paused, though the base tick
        /// runs regardless.
        /// </summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);
            if(Game.IsPaused()) {return;}

            MovingHazard.TickList(movingHazards, dt, monster);
            for (int i = 0; i < allAlters.Count; i++) {
                allAlters[i].Tick(dt);
            }

            // A Zu shroud speeds or slows movement through the move-speed attribute of the first
            // such effect. Without it the modifier is reset to zero.
            if (monster.HasStatusEffect(StatusEffectType.ZuShroud) && monster.IsAlive()) {
                List<StatusEffect> effects = monster.GetStatusEffectsOfType(StatusEffectType.ZuShroud);
                speedModifier = effects.Count > 0 ? effects[0].GetAttributeValue(Attrib.MoveSpeedModifier) : 0;
            } else {
                speedModifier = 0f;
            }
        }
        #endregion

        #region Shroud
        /// <summary>
        /// Returns true when an alter exists for the animal, first killing any face effect still on
        /// it so the new cast replaces the old buff face. Returns false and ends the current state
        /// when there is none.
        /// </summary>
        bool TryCastShroud(AnimalAlter.Animal animal)
        {
            bool paletteFail = false;
            AnimalAlter alter;
            if (animalDic.TryGetValue(animal, out alter)) {
                if (alter.faceEffect != null) {
                    GenEffect.IfNotNullKill(ref alter.faceEffect);
                }
                paletteFail = true;
            }
            // Couldn't find an alter for this animal.
            if (!paletteFail) {
                EndCurrentState();
            }
            // An alter was found, so return true to continue the Shroud Ability.
            return paletteFail;
        }
        void GoToIdleState()
        {
            SetStateToSpecific(IsMad ? IDLE_MAD_ID : IDLE_CALM_ID);
        }
        void PlayIdleAnim()
        {
            PlayAnim(IdleAnim);
        }
        #endregion

        #region Death
        /// <summary>
        /// Turning off state changes first keeps hits or player events from pulling the boss out of
        /// the death sequence.
        /// </summary>
        void DeathSequence()
        {
            stateChangingActive = false;
            StartCoroutine(DeathSequenceCR());
        }

        /// <summary>
        /// Order matters: hazards and the player's super ability are cleared before the death clip.
        /// Input is blocked while other living monsters are killed and effects play. After a
        /// 4-second fade the sprite is cleared and input restored. base.OnDeath runs one frame
        /// later, last of all.
        /// </summary>
        IEnumerator DeathSequenceCR()
        {
            MovingHazard.KillList(movingHazards);
            Game.player.CleanupSuperAbility();
            yield return PlayAnim(DEATH);
            if (bossDef.deathDialogue != null) {
                yield return DialogueTreeManager.BeginNewDialogueTreeCR(bossDef.deathDialogue);
            }
            yield return PlayAnim(DEATH_END);
            Game.playerCanUseInput = false;
            // Kills every other living monster, matched by instance id so the boss itself is
            // spared.
            ActorFactory.KillAllActiveMonsters(otherMonster => otherMonster.IsAlive() && !(otherMonster.instanceId == monster.instanceId));
            Game.player.PlayAnimForTime(Game.def.bossKillPlayerCheerTime, "cheer");
            monster.PlayPaletteAnim(Game.Def.animPaletteDefs.redYellowAnim, -1);
            yield return new WaitUntil(0.2f, Game.NotPaused);
            Game.StartCR(Game.SpawnGeneffectsInRadiusCR(GenEffectType.PerkExplosion, monster.BodyPos, 1f, 4f, 0.2f, 0.2f, MediumScreenShake));
            yield return new WaitUntil(0.4f, Game.NotPaused);
            yield return Coroutines.Fade(monster.spriteRenderer, 1f, 0f, 4f);
            monster.tinyAnimator.Stop();
            monster.spriteRenderer.sprite = null;
            Game.playerCanUseInput = true;
            yield return null;
            base.OnDeath(monster);
        }
        #endregion

        #region Events / Action Implementation
        /// <summary>
        /// The boss stays in its state until the projectile dies. Then it plays the catch clip and
        /// ends the state.
        /// </summary>
        public void ThrowAxe()
        {
            EnemyProjectile prop = Game.CreateEnemyProjectile(monster.BodyPos, monster);
            prop.onDeath = () => {
                PlayAnim(CATCH, EndCurrentState);
            };
        }
        /// <summary>
        /// Damage lands 0.2 seconds after the beast effect appears, centred on its sprite bounds
        /// shifted by beastAttackPosY. Meanwhile the effect slides one unit down over half a
        /// second.
        /// </summary>
        public void SpawnDamageBeast()
        {
            GenEffect beastEffect = Game.CreateGenEffect(monster.transform.position, GenEffectType.BearBeastSwing);
            Game.DelayedFunction(() => {
                Game.DamagePlayersInRadius(beastEffect.Sprite_SpriteRenderer.bounds.center.ModY(data.beastAttackPosY), data.beastAttackRadius, monster, GetDamageData(true), null, null);
            }, 0.2f);
            Game.StartCR(Coroutines.Move(beastEffect.transform, beastEffect.transform.position, beastEffect.transform.position + Vector3.down, 0.5f));
        }
        public void DoDamage()
        {
            Game.DamagePlayersInRadius(monster.AttackPos, monster.monsterDef.offsets.attackRadius, monster, GetDamageData(false), null, null);
        }
        public void Death()
        {
            Game.CreateLargeDustParticles(3, monster.BodyPos, monster.BodyPos + Vector3.up, 0.5f, 30f, 0.8f, true);
            CameraController.TinyScreenShake();
        }
        #endregion

        #region Abilities
        /// <summary>
        /// Shakes the camera only when there is no current state or it allows blocking.
        /// </summary>
        void OnPlayerBlocked()
        {
            if (currentState != null && !currentState.canBeBlocked) {return;}
            CameraController.TinyScreenShake();
        }

        void WargSummonSequence()
        {
            StartCasting(WargSummonSequenceCR());
        }
        void ZuSummonSequence()
        {
            StartCasting(ZuSummonSequenceCR());
        }
        void ZuFeathersSequence()
        {
            StartCasting(ZuFeathersSequenceCR());
        }
        /// <summary>
        /// Shroud casts pass true so the caster waits for the whole countdown instead of a fixed
        /// hold time.
        /// </summary>
        void WargShroudSequence()
        {
            StartCasting(ShroudSummonSequenceCR(AnimalAlter.Animal.Warg), true);
        }
        void ZuShroudSequence()
        {
            StartCasting(ShroudSummonSequenceCR(AnimalAlter.Animal.Zu), true);
        }
        void BearShroudSequence()
        {
            StartCasting(ShroudSummonSequenceCR(AnimalAlter.Animal.Bear), true);
        }
        /// <summary>
        /// Generic start of a summoning state/Animation Sequence.
        /// </summary>
        void StartCasting(IEnumerator summonRoutine, bool holdSummoningSequence=false)
        {
            PlayAnim(SUMMON_LOOP);
            Game.StartCR(CastingSequenceCR(summonRoutine, holdSummoningSequence));
        }
        /// <summary>
        /// After the clip time, it proceeds only if inSummonSequence is still set; a state change
        /// in between drops the summon entirely. Held casts wait for the routine to finish. Others
        /// run it alongside and wait summoningHoldWait minus castTimeReduction per phase, e.g. 3 -
        /// 2 × 0.5 = 2 seconds in phase 2. Afterwards it returns to idle unless a stun state is
        /// active.
        /// </summary>
        IEnumerator CastingSequenceCR(IEnumerator summonRoutine, bool holdSummoningSequence=false)
        {
            yield return new WaitUntil(monster.tinyAnimator.CurrentClipTotalTime, Game.NotPaused);
            if (inSummonSequence) {
                Audio.PlaySound(SoundFXType.BossElfChannelingStart);
                monster.PlayPaletteAnim(Game.Def.animPaletteDefs.redAnim);
                if (holdSummoningSequence) {
                    // We must hold the sequence to completion, so just wait till the summoning sequence is completed.
                    yield return Game.StartCR(summonRoutine);
                } else {
                    Game.StartCR(summonRoutine);

                    float summonTime = data.summoningHoldWait - currentPhaseIndex *  data.castTimeReduction;
                    yield return new WaitUntil(summonTime, Game.NotPaused);
                }
                inSummonSequence = false;
                if (currentState != null && currentState.stateId != STUNNED_SMALL_ID && currentState.stateId != STUNNED_LARGE_ID) {
                    GoToIdleState();
                }
            }
        }

        /// <summary>
        /// Spawns warg hazards in any of the player's three lanes, with count and spacing set by
        /// phase.
        /// </summary>
        IEnumerator WargSummonSequenceCR()
        {
            Audio.PlaySound(SoundFXType.BossElfWolf);
            GenEffect wargEffect = Game.CreateGenEffect(monster.HeadPos, GenEffectType.Warg_Rush);
            yield return SpawnHazardsCR(data.additionalWargsPerPhase, data.wargSpawnDelay, data.wargSpawnDelayPhaseDrop, data.wargHazard);
        }
        /// <summary>
        /// Shows the Zu head, then sends hazards only down the outer lanes. It waits every frame
        /// until every hazard in the list reports it has reached its end. If the boss dies
        /// meanwhile, the hazards are killed. Otherwise they are sent home one by one, spaced by
        /// the phase-reduced spawn delay.
        /// </summary>
        IEnumerator ZuSummonSequenceCR()
        {
            Audio.PlaySound(SoundFXType.BossElfBird);
            zuEffect = Game.CreateGenEffect(monster.HeadPos, GenEffectType.ZuRush);
            yield return new WaitUntil(data.zuRushHeadShowTime, Game.NotPaused);
            GenEffect.IfNotNullKill(ref zuEffect);
            yield return SpawnHazardsCR(data.additionalZuPerPhase, data.zuSpawnDelay, data.zuSpawnDelayPhaseDrop, data.zuHazard, true, data.zuXLaneOffset);

            int atFinalPos = 0;
            // With an empty hazard list this loop is skipped at once, since 0 is not below 0.
            while (atFinalPos < movingHazards.Count && monster.IsAlive()) {
                atFinalPos = 0;
                for (int i = 0; i < movingHazards.Count; i++) {
                    if (movingHazards[i].atEnd) {
                        atFinalPos++;
                    }
                }
                yield return null;
            }
            if (!monster.IsAlive()) {
                MovingHazard.KillList(movingHazards);
            }
            float spawnTime = data.zuSpawnDelay - currentPhaseIndex *  data.zuSpawnDelayPhaseDrop;
            for (int i = 0; i < movingHazards.Count; i++) {
                movingHazards[i].GoHome();
                yield return new WaitUntil(spawnTime, Game.NotPaused);
            }
        }
        /// <summary>
        /// Fires spreads of feathers from the Zu bird a second after it appears. The spurt counts
        /// come from the current phase's row of featherSpurtAmounts. Firing stops early if the boss
        /// dies, and the bird effect is removed at the end either way.
        /// </summary>
        IEnumerator ZuFeathersSequenceCR()
        {
            zuBird = Game.CreateGenEffect(monster.HeadPos, GenEffectType.ZuFeathers);
            yield return new WaitUntil(1f, Game.NotPaused);
            int[] featherSpurts = featherSpurtAmounts.ClampedElement(currentPhaseIndex);
            if (featherSpurts.Length > 0 && monster.IsAlive() && Game.player.IsAlive()) {
                // The fan is centred on straight down. With a featherSpreadAngle of 90,
                // angleOffset is 90, and four feathers get shootAngle 0, -30, -60, -90. That gives
                // final angles -90, -120, -150 and -180 degrees, sweeping from down to left.
                float angleOffset = 45f + data.featherSpreadAngle / 2f;
                for (int i = 0; i < featherSpurts.Length && monster.IsAlive(); i++) {
                    Audio.PlaySound(SoundFXType.BossElfBirdProjectile);
                    int featherCount = featherSpurts[i];
                    for (int j = 0; j < featherCount; j++) {
                        float t = (float) j / (featherCount - 1);
                        float shootAngle = t * -data.featherSpreadAngle;
                        float radians = (shootAngle - angleOffset) * Mathf.Deg2Rad;
                        Vector3 dir = new Vector3(Mathf.Cos(radians), Mathf.Sin(radians));
                        // Each feather starts featherCenterRadius along its own direction from the
                        // bird, plus a fixed offset, so the fan opens from a ring around it.
                        Vector2 spawnPos = (zuBird.GenEffect_T.position + dir * data.featherCenterRadius).AddOffset(data.featherSpawnOffset);
                        EnemyProjectile feather = Game.CreateEnemyProjectile(spawnPos, EnemyProjectileType.ZuFeather, monster, data.featherDamageData, true);
                        feather.SetDirection(dir);
                    }
                    yield return new WaitUntil(data.featherSpurtWait, Game.NotPaused);
                }
            }
            GenEffect.IfNotNullKill(ref zuBird);
            yield return null;
        }

        /// <summary>
        /// Channels a buff on the animal's alter for shroudSummonTime minus castTimeReduction per
        /// phase. For example, 5 - 2 × 0.5 = 4 seconds. The countdown uses Game.dt only while
        /// unpaused. Each frame lets the player click the alter, and a dead alter halts the cast.
        /// Success hands the buff face to the alter. A halt or boss death plays the cancel clip,
        /// then shows a short failure face.
        /// </summary>
        IEnumerator ShroudSummonSequenceCR(AnimalAlter.Animal animal)
        {
            AnimalAlter alter;
            // Anything that isn't Zu or Warg gets the bear face.
            GenEffectType faceType = animal == AnimalAlter.Animal.Zu ? GenEffectType.Zu_BuffFace : (animal == AnimalAlter.Animal.Warg ? GenEffectType.Warg_BuffFace : GenEffectType.Bear_BuffFace);
            if (animalDic.TryGetValue(animal, out alter)) {
                alter.PlayActiveAnim();
                GenEffect currentBuffFace = Game.CreateGenEffect(alter.prop.GenEffect_T.position.SetY(alter.bounds.max.y), faceType);
                currentBuffFace.AddRandomClips();
                currentBuffFace.PlayClipIndex(FACE_ANIM_START_IDLE);
                float timeLeft = data.shroudSummonTime - currentPhaseIndex * data.castTimeReduction;
                playerHaltedShroud = false;
                while (timeLeft > 0 && !playerHaltedShroud && monster.IsAlive()) {
                    if (Game.NotPaused()) {
                        timeLeft -= Game.dt;
                        alter.CheckPlayerClick();
                        if (alter.dead) { // Alter was destroyed by player
                            playerHaltedShroud = true;
                        }
                    }
                    yield return null;
                }
                if (playerHaltedShroud || !monster.IsAlive()) {
                    // The cancelled face removes itself when its cancel clip ends. A fresh face
                    // then plays start to end after 0.3 seconds and is killed a second later.
                    currentBuffFace.PlayClipIndex(FACE_ANIM_CANCEL, 0, ()=>{
                        currentBuffFace.Kill(); currentBuffFace = null;
                        Game.DelayedFunction(()=> {
                            // Make the face give a negative reaction.
                            Audio.PlaySound(SoundFXType.BossElfChannelFail);
                            GenEffect blueFace = Game.CreateGenEffect(alter.prop.GenEffect_T.position.SetY(alter.bounds.max.y), faceType);
                            blueFace.AddRandomClips();
                            blueFace.PlayClipIndex(FACE_ANIM_START_IDLE, FACE_ANIM_END);
                            Game.DelayedFunction(()=> {blueFace.Kill();}, 1f);
                        }, 0.3f);
                    }, false);
                } else { // Cast succeeded.
                    Audio.PlaySound(SoundFXType.BossElfChannelSuccess);
                    alter.SetFaceAndTimeLeft(currentBuffFace);
                }
                inSummonSequence = false;
                alter.PlayIdleAnim();
            }
            yield return null;
        }

        /// <summary>
        /// Spawns additionalPerPhase + phase + 1 hazards. For example, 2 extra in phase 1 gives 4,
        /// spaced by spawnDelay minus spawnDecrease per phase, e.g. 1.0 - 0.2 = 0.8 seconds. Lanes
        /// are read again for each spawn, so hazards follow the player's current position. Each one
        /// runs from 2 units above the camera's top edge to 2 below its bottom.
        /// </summary>
        IEnumerator SpawnHazardsCR(int additionalPerPhase, float spawnDelay, float spawnDecrease, MovingHazardArgs movingHazardArgs, bool onlyOutterLanes=false, float outterXOffset=0f)
        {
            int spawnCount = additionalPerPhase + (currentPhaseIndex + 1);
            int spawnedCount = 0;
            float spawnTime = spawnDelay - currentPhaseIndex *  spawnDecrease;
            while (spawnedCount != spawnCount && monster.IsAlive() && Game.player.IsAlive()) {
                spawnedCount++;
                Vector2 startPos = Vector2.zero;
                Vector2 endPos = Vector2.zero;
                Vector3 leftWorldPos; Vector3 centerWorldPos; Vector3 rightWorldPos;
                Game.player.GetPlayerLanePositions(out leftWorldPos, out centerWorldPos, out rightWorldPos);
                Bounds camBounds = CameraController.worldBounds;
                Vector3 finalPos = Vector2.zero;
                if (onlyOutterLanes) {
                    // Outer-lane mode picks left or right at random and pushes it outward by
                    // outterXOffset.
                    finalPos = CALNEVEL.Utils.Random.Bool() ? leftWorldPos.ModX(-outterXOffset) : rightWorldPos.ModX(outterXOffset);
                } else {
                    finalPos = new Vector3[] {leftWorldPos, centerWorldPos, rightWorldPos}.RandElement();
                }
                startPos = finalPos.SetY(camBounds.max.y + 2f);
                endPos = finalPos.SetY(camBounds.min.y - 2f);

                movingHazards.Add(new MovingHazard(movingHazardArgs, GetDamageData(true), startPos, endPos));
                yield return new WaitUntil(spawnTime, Game.NotPaused);
            }
            // If either side died during spawning, all hazards are removed rather than left
            // running.
            if (!monster.IsAlive() || !Game.player.IsAlive()) {
                MovingHazard.KillList(movingHazards);
            }
        }
        #endregion
    }
}
