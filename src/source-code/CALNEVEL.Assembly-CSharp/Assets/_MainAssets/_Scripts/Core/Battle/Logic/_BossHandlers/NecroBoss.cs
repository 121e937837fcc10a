/*
 * Runs the necromancer boss's fight. The base BossHandler calls EnteredState with a chosen state,
 * and each case walks or teleports the monster, plays clips, and usually returns to idle through
 * SetStateToSpecific(IDLE_ID). After OnInit, shiftedState changes only when StateShiftCR finishes
 * its reading channel without interruption, and it selects both the spell that SPELL_ATTACK casts
 * and the helper book's action. The book is a NecroHelper that SpawnBookInCR creates and Tick
 * advances; Tick counts currentBookCastCD down and fires CastCurrentBookAction when it reaches
 * zero. While no book exists, EnteredState diverts to the raise-dead state whenever that state's
 * cooldown is zero, so the book is summoned again.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

using CALNEVEL.Utils;

namespace CALNEVEL
{
    /// <summary>
    /// State ids 0, 5, 10 and 99 are used here as indices into totalStates and as
    /// SetStateToSpecific targets, and StateShiftCR also indexes entries 6 to 9, so the boss
    /// definition's state list must line up with them.
    /// </summary>
    public class NecroBoss : BossHandler

    {
        // Declarations                                                                 /
        private const int IDLE_ID = 0;
        private const int DEATH_ID = 99;
        /// <summary>
        /// RAISE_DEAD_ID is also passed to ActorFactory.CreateMonster for the monsters the book
        /// summons in the quake school.
        /// </summary>
        private const int SPELL_ATTACK_ID = 5;
        private const int RAISE_DEAD_ID = 10;

        /// <summary>
        /// Each name must match a clip in bossDef.tinyAnimationClipHolder, because
        /// LoadInTinyAnimatorClips adds clips by these names.
        /// </summary>
        private const string IDLE = "undead_necromancer_boss_idle";
        private const string DEATH = "undead_necromancer_boss_death";
        private const string WALK = "undead_necromancer_boss_walk";
        private const string BOOKSLAM = "undead_necromancer_boss_bookslam";
        private const string RAISE_DEAD_START = "undead_necromancer_boss_raise_dead_start";
        private const string RAISE_DEAD_LOOP = "undead_necromancer_boss_raise_dead_idle"; 
        private const string RAISE_DEAD_END = "undead_necromancer_boss_raise_dead_end";
        private const string READING_START = "undead_necromancer_boss_reading_start";
        private const string READING_LOOP = "undead_necromancer_boss_reading_loop";
        private const string READING_CAST = "undead_necromancer_boss_reading_spellcast";
        private const string READING_BOOK_CAST = "undead_necromancer_boss_reading_book_spellcast";
        private const string READING_END = "undead_necromancer_boss_reading_finished";
        private const string SOULSTEALER = "undead_necromancer_boss_soulstealer";
        private const string TELEPORT = "undead_necromancer_boss_teleport";
        private const string TELEPORT_IN = "undead_necromancer_boss_teleport_in";

        /// <summary>
        /// Every clip this handler plays is listed here so LoadInTinyAnimatorClips registers it
        /// with the monster's tinyAnimator.
        /// </summary>
        private readonly string[] CLIP_NAMES =
        {
       IDLE, DEATH, WALK,
       BOOKSLAM, RAISE_DEAD_START,RAISE_DEAD_LOOP,
       RAISE_DEAD_END, READING_START,READING_LOOP,
       READING_CAST, READING_BOOK_CAST, READING_END,
       SOULSTEALER,TELEPORT, TELEPORT_IN

        };

        /// <summary>
        /// Clip order looped by PlayLoopingPreviewSequence for the preview display.
        /// </summary>
        private readonly string[] PREVIEW_SEQUENCE =
        {
       IDLE, TELEPORT,TELEPORT_IN,
       IDLE, SOULSTEALER, IDLE,
       RAISE_DEAD_START,RAISE_DEAD_LOOP, RAISE_DEAD_END,
        IDLE,

        };
        /// <summary>
        /// Spell school set by StateShiftCR. It decides the SPELL_ATTACK spell, the palette tint,
        /// the book's action and the book's cast interval.
        /// </summary>
        public enum ShiftedState { SHIFT_LUNAR, SHIFT_QUAKE,SHIFT_SPAWN,SHIFT_LIGHTNING}
        // Public Fields                                                                /
        public ShiftedState shiftedState;
        /// <summary>
        /// Seconds until the book's next cast. ResetCurrentBookCastCooldown sets it from
        /// shiftedState and the phase, and Tick subtracts dt from it.
        /// </summary>
        public float currentBookCastCD;//depends on the state
        /// <summary>
        /// Taken from bossDef.additionalBossData in OnInit. The 'as' cast yields null if that asset
        /// is not a NecroData.
        /// </summary>
        public NecroData data;
        public GenEffect petrifySection;
        public DamageData knockupDamage;
        /// <summary>
        /// StateShiftCR clears this at the start of each reading channel. If it becomes true before
        /// the channel time runs out, the shift is dropped.
        /// </summary>
        public bool interuptedShiftedState;
        /// <summary>
        /// Tick lowers this by dt every frame, so it goes negative between paths. OnPathStarted
        /// resets it to data.teleportMoveCD when it swaps a walk for a teleport.
        /// </summary>
        public float teleportTransportCD;
        /// <summary>
        /// Helper book, or null when none exists. OnInit clears it, SpawnBookInCR creates it, and
        /// Tick (on DEAD) or DeathSequenceCR drops it.
        /// </summary>
        public NecroHelper book;

        // Properties                                                                   /
        private bool IsMad => monster != null && monster.CurrentHPRatio <= ONE_THIRDS_HP_RATIO;

        private string IdleAnim => IDLE;

        // Functions                                                                    /
        public override void Awake()
        {
            base.Awake();
        }

        public override void OnInit()
        {
            // The book is cleared before base.OnInit so any previous helper is forgotten and
            // SpawnBookInCR will build a new one.
            book = null;
            base.OnInit();
            data = bossDef.additionalBossData as NecroData;
            PlayAnim(IDLE);
            shiftedState = ShiftedState.SHIFT_LUNAR;

        }

        public override void OnTakeDamage(DamageData damageData)
        {
            base.OnTakeDamage(damageData);
        }

        public override void OnBlockedPlayerAttack()
        {
            base.OnBlockedPlayerAttack();
        }

        public override void OnPlayerRevive()
        {
            // Undoes the invincibility that OnPlayerDeath sets.
            Invincible = false;
        }

        public override void OnPlayerDeath()
        {

            // On player death the boss ends its state and stops its coroutines, so no cast or
            // teleport completes. It then holds the reading loop while invincible.
            EndCurrentState();
            Invincible = true;
            StopCoroutines();
            PlayAnim(READING_LOOP);

        }

        public override void OnHitInvincible()
        {
            base.OnHitInvincible();
        }

        public override void OnDeath(Monster monster)
        {
            // Death is routed through the DEATH state. base.OnDeath runs only at the end of
            // DeathSequenceCR.
            SetStateToSpecific(DEATH_ID);
        }

        public override void OnPathStarted()
        {

            // After death no walk clip or teleport starts for new paths.
            if (died)
            {
                return;
            }

            // Below the one-third HP threshold, a path becomes a teleport to its end at most once
            // per teleportMoveCD. For example, with teleportMoveCD 5, any path started within 5
            // seconds of a teleport is walked.
            if (IsMad && teleportTransportCD <= 0)
            {
                teleportTransportCD = data.teleportMoveCD;
                StartCoroutine(TeleportToDestinationCR());
            }

            else
            {
                PlayAnimationFromStart(WALK);
            }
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

        public override IEnumerator IntroCR()
        {
            yield return SpawnBookInCR();
            // Input is handed back only after the intro has summoned the book.
            Game.playerCanUseInput = true;
        }

        // **Go To**
        public override void EnteredState(BossState state)
        {
            base.EnteredState(state);
            // With no book, a living boss and a RAISE_DEAD cooldown of exactly zero, any requested
            // state is replaced by RAISE_DEAD. The stateId check stops RAISE_DEAD from redirecting
            // to itself, and the return skips the requested state's case.
            if (book == null 
                && monster.IsAlive() 
                && currentState.stateId != RAISE_DEAD_ID 
                && totalStates[RAISE_DEAD_ID].currentCoolDown==0)
            {
                SetStateToSpecific(RAISE_DEAD_ID);
                return;
            }
            // Cases match the state's name string, so names in the boss definition must be spelled
            // exactly as here. An unmatched name runs only base.EnteredState.
            switch (state.name)
            {
                case "IDLE":
                    {
                        GoToRandomHomePosition(() =>
                        {                   
                            PlayAnim(IDLE);                       
                        });
                    }
                    break;
                case "DEATH":
                    {
                        DeathSequence();
                    }break;
                case "BOOKSLAM":
                    {
                        // Melee states walk to the player first, and the clip's end callback
                        // returns to idle.
                        GoToPlayer(() =>
                        {
                            PlayAnim(BOOKSLAM,GoToIdleState);
                        }
                        );
                    }
                    break;
                case "SOUL_STEALER":
                    {
                        GoToPlayer(() =>
                        {
                            PlayAnim(SOULSTEALER, GoToIdleState);
                        }
                       );
                    }
                    break;
                case "TELEPORT":
                    {
                      // The parry teleport runs as a coroutine, and the coroutine itself returns
                      // to idle.
                      StartCoroutine(TeleportParryCR());
                    }break;  
                case "SPELL_ATTACK":
                    {
                        // Spells are cast from the home position using whatever school is current.
                        GoToHomePos(() =>
                         {                           
                             StartCoroutine(CastCurrentShiftedStateCR());
                         }
                        );
                    }
                    break;
                case "SHIFT_LUNAR":
                    {
                        // Each shift state moves to a random home spot, then channels toward its
                        // own school.
                        GoToRandomHomePosition(() =>
                         {
                             StartCoroutine(StateShiftCR(ShiftedState.SHIFT_LUNAR));
                         }
                        );

                    }break;
                case "SHIFT_QUAKE":
                    {
                        GoToRandomHomePosition(() =>
                        {
                            StartCoroutine(StateShiftCR(ShiftedState.SHIFT_QUAKE));
                        }
                       );
                    }
                    break;
                case "SHIFT_SPAWN":
                    {
                        GoToRandomHomePosition(() =>
                        {
                            StartCoroutine(StateShiftCR(ShiftedState.SHIFT_SPAWN));
                        }
                       );
                    }
                    break;
                case "SHIFT_LIGHTNING":
                    {
                        GoToRandomHomePosition(() =>
                        {
                            StartCoroutine(StateShiftCR(ShiftedState.SHIFT_LIGHTNING));
                        }
                       );
                    }
                    break;
                case "RAISE_DEAD":
                    {
                        GoToHomePos(()=> 
                        {
                           // Passing true makes SpawnBookInCR end this state even if a book
                           // already exists.
                           StartCoroutine(SpawnBookInCR(true));
                        }
                        );
                    }
                    break;              
            }

        }

        public override void Tick(float dt)
        {
            base.Tick(dt);
            teleportTransportCD -= dt;
            // The book is ticked only while both the boss and the player are alive, so its cast
            // timer freezes after the player dies.
            if (book != null && monster.IsAlive() && Game.player.IsAlive())
            {              
                book.Tick(dt);

                if (book.state== NecroHelper.State.DEAD)
                {
                    // Dropping a dead book lets the check in EnteredState summon a new one.
                    book = null;
                }
                else
                {

                    currentBookCastCD -= dt;

                    if (currentBookCastCD <= 0)
                    {
                        // CastCurrentBookAction returns early unless the book is IDLE. The timer
                        // then stays at or below zero and the cast is retried every frame until
                        // the book is free.
                        CastCurrentBookAction();
                    }
                }
            }
        }

        #region Extra State Manipulation
        private void GoToIdleState()
        {
            SetStateToSpecific(IDLE_ID);
        }

        private void PlayIdleAnim()
        {
            PlayAnim(IdleAnim);
        }
        #endregion

        #region Start State Func
        private void DeathSequence()
        {
            stateChangingActive = false;

            StartCoroutine(DeathSequenceCR());
        }
        #endregion

        void OnPlayerBlocked()
        {

            // Passed as the block callback to DamagePlayersInRadius. A state marked unblockable
            // gets no shake.
            if (currentState != null && (!currentState.canBeBlocked))
            {
                return;
            }

            CameraController.TinyScreenShake();
        }

        void ResetCurrentBookCastCooldown()
        {
            // The base interval comes from the current school.
            switch (shiftedState)
            {
                case ShiftedState.SHIFT_LUNAR:
                    currentBookCastCD = data.helperBookLunarCastTime;
                    break;
                case ShiftedState.SHIFT_QUAKE:
                    currentBookCastCD = data.helperBookQuakeCastTime;
                    break;
                case ShiftedState.SHIFT_SPAWN:
                    currentBookCastCD = data.helperBookSpawnCastTime;
                    break;
                case ShiftedState.SHIFT_LIGHTNING:
                    currentBookCastCD = data.helperBookLightningCastTime;
                    break;               
            }

            // The interval shrinks by helperBookCastTimeMod percent per phase index. For example,
            // base 4 s, mod 10 and phase index 2 give 4 × (1 − 0.2) = 3.2 s; phase index 0 leaves
            // it unchanged.
            currentBookCastCD *= (1f-(currentPhaseIndex*(data.helperBookCastTimeMod/100f)));

        }

        void CastCurrentBookAction()
        {
            // Only an existing book in the IDLE state casts.
            if (book == null|| book.state!= NecroHelper.State.IDLE)
            {
                return;
            }
            // The timer is reset before casting, so the next interval counts from this cast.
            ResetCurrentBookCastCooldown();
            switch (shiftedState)
            {
                case ShiftedState.SHIFT_LUNAR:
                    // Lunar: the book fires a special projectile from its position plus
                    // projectileShootPos when its cast callback runs.
                    book.Cast(()=> {
                        Vector3 shootpos = book.visual.transform.position.AddOffset(data.helperBookData.projectileShootPos);
                        Game.CreateEnemyProjectile(shootpos, EnemyProjectileType.BookProjectileSpecial, monster, GetDamageData());
                    });                 
                    break;
                case ShiftedState.SHIFT_QUAKE:
                    {
                        // The spawn count grows with the phase. For example, count 2, growth 1 and
                        // phase index 2 spawn 4 monsters.
                        int spawnCount = data.helperBookData.enemySpawnCount + (currentPhaseIndex*data.helperBookData.enemySpawnCountGrowth);
                        MonsterDef  monsterDef= Game.Def.MonsterDefs.GetDefOfId(data.helperBookData.enemySpawnId);
                        // An unknown enemySpawnId gives no def, and then the book does not cast at
                        // all.
                        if (monsterDef != null)
                        {
                            book.Cast(() =>
                            {
                                for (int i = 0; i < spawnCount; i++)
                                {
                                 // Each monster is placed at the book's effect point plus
                                 // enemySpawnPos, randomly offset by up to enemySpawnRadius on
                                 // both axes.
                                 Vector3 pos=book.visual.GenEffect_T.position.AddOffset(data.helperBookData.enemySpawnPos)
                                                .RandomXYOffset(data.helperBookData.enemySpawnRadius, data.helperBookData.enemySpawnRadius);                                                   
                                   Monster newMonster= ActorFactory.CreateMonster(monsterDef, RAISE_DEAD_ID, Map.CurrentArea.id, pos);
                                    newMonster.tinySprite.Highlight(Game.def.onShowHighlight);
                                    Game.CreateGenEffectCirclePoof(newMonster.Position,data.monsterSpawnables.monsterSpawnPoof);
                                }

                            });
                        }
                    }
                    break;
                case ShiftedState.SHIFT_SPAWN:
                    {
                        book.Cast(() =>
                        {
                            book.visual.tinySpriteMain.Highlight(Game.Def.onActivateHighlight);                            
                            List<Monster> monsters=null;
                            // Collects active monsters that pass the alive filter. Every one of
                            // them is healed below.
                            ActorFactory.TryGetActiveMonsterCollection(ref monsters,(Monster m)=> { return m.IsAlive(); });

                            // The heal scales with the boss level. For example, base 10, growth 1
                            // and level 3 heal 12.
                            float healAmount = data.helperBookData.healBase + ((monster.level-1)* data.helperBookData.healGrowth);
                            monsters.RunFuncOnAll((Monster monster) => {
                                monster.HealHP(healAmount, true);
                            });
                        });
                    }
                    break;
                case ShiftedState.SHIFT_LIGHTNING:
                    {
                        book.Cast(() =>
                        {
                            // Lightning: the book fires a basic projectile from the same shoot
                            // offset as the lunar cast.
                            Vector3 shootpos= book.visual.transform.position.AddOffset(data.helperBookData.projectileShootPos);
                            Game.CreateEnemyProjectile(shootpos,EnemyProjectileType.BookProjectileBasic,monster,GetDamageData(),true);
                        });
                    }
                    break;
            }
        }

        // Coroutine Declarations                                                       /
        #region Coroutines

        IEnumerator DeathSequenceCR()
        {

            // The book is killed first so that Tick no longer drives or casts with it.
            if (book != null)
            {
                book.Kill();
                book = null;
            }


            Game.player.CleanupSuperAbility();

            // The player cheers and input stays locked until the fade has finished.
            Game.player.PlayAnimForTime(Game.def.bossKillPlayerCheerTime, "cheer");
            Game.playerCanUseInput = false;

            // Every other living monster is killed here and again after base.OnDeath. The
            // instanceId filter keeps the boss itself out.
            ActorFactory.KillAllActiveMonsters(
                otherMonster => otherMonster.IsAlive() && otherMonster.instanceId != monster.instanceId);

            Game.player.CleanupSuperAbility();

            yield return PlayAnim(DEATH);

            monster.PlayPaletteAnim(Game.Def.animPaletteDefs.redYellowAnim);
            // WaitUntil with Game.NotPaused means paused time does not count toward the delay.
            yield return new WaitUntil(0.2f, Game.NotPaused);
            Game.StartCR(Game.SpawnGeneffectsInRadiusCR(
                GenEffectType.PerkExplosion,monster.BodyPos,3.2f, 4f, 0.2f, 0.2f, MediumScreenShake));

            yield return new WaitUntil(0.4f, Game.NotPaused);

            yield return Coroutines.Fade(monster.spriteRenderer, 1.0f, 0.0f, 4f);

            monster.tinyAnimator.Stop();
            // The animator is stopped and the sprite cleared, so the faded boss does not reappear.
            monster.spriteRenderer.sprite = null;

            Game.playerCanUseInput = true;
            yield return null;
            // The base death handling runs only now, because OnDeath is overridden to enter the
            // DEATH state instead.
            base.OnDeath(monster);

            ActorFactory.KillAllActiveMonsters(
               otherMonster => otherMonster.IsAlive() && otherMonster.instanceId != monster.instanceId);

        }

        IEnumerator StateShiftCR(ShiftedState destState)
        {

            yield return PlayAnim(READING_START);
            // The loop clip is started without waiting, so it plays throughout the channel.
            PlayAnim(READING_LOOP);

            interuptedShiftedState = false;

            // The channel lasts stateShiftingInteruptTime seconds of unpaused time. If it is
            // interrupted, the coroutine ends with the school unchanged and no new state set.
            float interuptChanceTime = data.stateShiftingInteruptTime;
            while (interuptChanceTime>0 && !interuptedShiftedState)
            {
                interuptChanceTime -= Game.IsPaused() ? 0 : Game.dt;
                yield return null;
            }
            //Successfully shifted
            if (!interuptedShiftedState)
            {
                // The new school takes effect before the cast clips, so the book's next action
                // already uses it.
                shiftedState = destState;
                yield return PlayAnim(READING_CAST);
                switch (shiftedState)
                {
                    case ShiftedState.SHIFT_LUNAR:
                        // Each school gets its own palette animation and variation index.
                        // ApplyVariation below applies the chosen index.
                        monster.PlayPaletteAnim(data.palAnimLunar,1);
                        monster.paletteRenderer.variation = 2;
                        break;
                    case ShiftedState.SHIFT_QUAKE:

                        monster.PlayPaletteAnim(data.palAnimQuake,1);
                        monster.paletteRenderer.variation = 4;
                        break;
                    case ShiftedState.SHIFT_SPAWN:
                        monster.PlayPaletteAnim(data.palAnimSpawn,1);
                        monster.paletteRenderer.variation = 1;
                        break;
                    case ShiftedState.SHIFT_LIGHTNING:
                        monster.PlayPaletteAnim(data.palAnimLightning, 1);
                        monster.paletteRenderer.variation = 3;
                        break;
                }
                monster.paletteRenderer.ApplyVariation();
                yield return PlayAnim(READING_BOOK_CAST);
                yield return PlayAnim(READING_END);

                // The cooldowns of states 6 to 9 are raised to at least 10 seconds and never
                // lowered. For example, 3 becomes 10 and 12 stays 12.
                totalStates[6].currentCoolDown = totalStates[6].currentCoolDown < 10.0f ? 10.0f :totalStates[6].currentCoolDown;
                totalStates[7].currentCoolDown = totalStates[7].currentCoolDown < 10.0f ? 10.0f :totalStates[7].currentCoolDown;
                totalStates[8].currentCoolDown = totalStates[8].currentCoolDown < 10.0f ? 10.0f : totalStates[8].currentCoolDown;
                totalStates[9].currentCoolDown = totalStates[9].currentCoolDown < 10.0f? 10.0f : totalStates[9].currentCoolDown;
                // The spell cooldown is cleared so SPELL_ATTACK can start at once with the new
                // school.
                totalStates[SPELL_ATTACK_ID].currentCoolDown = 0;
                SetStateToSpecific(SPELL_ATTACK_ID);
            }        
        }

        IEnumerator CastCurrentShiftedStateCR()
        {
            // The boss is tinted with the current school's palette before the cast clip.
            switch (shiftedState)
            {
                case ShiftedState.SHIFT_LUNAR:
                    monster.PlayPaletteAnim(data.palAnimLunar);                    
                    break;
                case ShiftedState.SHIFT_QUAKE:
                    monster.PlayPaletteAnim(data.palAnimQuake);
                    break;
                case ShiftedState.SHIFT_SPAWN:
                    monster.PlayPaletteAnim(data.palAnimSpawn);                  
                    break;
                case ShiftedState.SHIFT_LIGHTNING:
                    monster.PlayPaletteAnim(data.palAnimLightning);
                    break;
            }

            yield return PlayAnim(RAISE_DEAD_START);

            MediumScreenShake();
            switch (shiftedState)
            {
                case ShiftedState.SHIFT_LUNAR:                    
                    {
                        // The target is the player's position when the spell is cast. The beam
                        // hits that stored spot when the hint effect finishes, and only if the
                        // boss is still alive.
                        Vector3 hitPos= Game.player.transform.position;
                        GenEffect genEffect=Game.CreateGenEffect(Game.player.CenterPos, GenEffectType.NecromancerHint,2);
                        genEffect.finishedCallback += () =>
                        {
                            if (monster.IsAlive())
                            {
                                Game.SpawnEnemyBattleEffect(BattleEffectType.MonsterLunarBeam, monster.level, monster, data.lunarBeamDamage, hitPos);
                            }
                        };
                    }
                    break;
                case ShiftedState.SHIFT_QUAKE:
                    // The quake is started through Game.StartCR rather than this handler's
                    // StartCoroutine.
                    Game.StartCR(QuakeCR());                    
                    break;
                case ShiftedState.SHIFT_SPAWN:
                    // Spawn: the spawnables are created at the boss's position in the player's
                    // current area.
                    data.monsterSpawnables.Spawn(monster.Position, Game.player.currentArea.id);                         
                    break;
                case ShiftedState.SHIFT_LIGHTNING:
                    {
                        // The lightning is spawned at the stored player position when the hint
                        // effect finishes.
                        Vector3 hitPos = Game.player.transform.position;
                        GenEffect genEffect = Game.CreateGenEffect(Game.player.CenterPos, GenEffectType.NecromancerHint, 2);
                        genEffect.finishedCallback += () =>
                        {
                                Game.SpawnEnemyBattleEffect(BattleEffectType.MonsterLightning, monster.level, monster, data.lightingDamage, hitPos);                                                  
                        };
                    }
                    break;
            }           
            yield return PlayAnim(RAISE_DEAD_LOOP);
            yield return PlayAnim(RAISE_DEAD_END);
            // After the loop and end clips, the boss returns to idle.
            GoToIdleState();
        }

        IEnumerator QuakeCR()
        {
            Vector2 midL;
            Vector2 midR;

            Game.player.GetPlayerMidLanes(out midL, out midR);

            Vector3 randGoToLane = Game.player.transform.position;

            // The quake line starts at the player's x and the boss's y and moves straight down.
            Vector2 curPos = randGoToLane.SetY(monster.Position.y);
            Vector2 lastPos = curPos;

            Vector2 curDir = Vector2.down;
            float totalDistance = 0f;
            float curDist = 0f;

            // It runs until it passes the bottom of the camera's world bounds.
            while (curPos.y > CameraController.worldBounds.min.y)
            {
                if (Game.NotPaused())
                {
                    // Step length is Game.dt scaled by quakeSpawnSpeed, and it advances only while
                    // the game is unpaused. For example, speed 8 and spawnDist 1 place an obstacle
                    // about every 1/8 s.
                    float dt = Game.dt * data.quakeSpawnSpeed;
                    curPos = curPos + curDir * dt;
                    totalDistance += dt;
                    curDist += dt;                 

                    if (curDist > data.quakeSpawnDist)
                    {
                        // Each obstacle is randomly offset by quakeRandOffset and deals
                        // quakeDamage scaled to the boss level.
                        Obstacle obstacle = Game.CreateObstacle(curPos.RandomXYOffset(data.quakeRandOffset), ObstacleType.Quake);
                        obstacle.alternateDamageData = data.quakeDamage.GetGrowthClone(monster.level);
                        curDist = 0f;
                    }
                }
                yield return null;
            }        
        }

        IEnumerator SpawnBookInCR(bool endsCurrentState=false)//usually by raise dead
        {
            // If a book already exists, only the optional state end below runs.
            if (book == null)
            {
                yield return PlayAnim(RAISE_DEAD_START);
                yield return PlayAnim(RAISE_DEAD_LOOP);
                MediumScreenShake();
                // The book is placed at the boss position plus spawnPos and built at the boss's
                // level.
                book = new NecroHelper(data.helperBookData, monster.Position.AddOffset(data.helperBookData.spawnPos),monster.level);
                // The timer is reset so the first cast waits a full interval.
                ResetCurrentBookCastCooldown();
                yield return PlayAnim(RAISE_DEAD_END);
                PlayAnim(IDLE);
            }
            // RAISE_DEAD passes true to close its state; the intro leaves it false.
            if (endsCurrentState)
            {
                EndCurrentState();
            }
        }

        IEnumerator TeleportParryCR()
        {
            yield return PlayAnim(TELEPORT);
            // The destination is picked before pathing stops. The boss stays gone for
            // teleportParryTime unpaused seconds, then appears there.
            Vector2 randomPos=GetRandomHomePos();           
            monster.StopPathing();
            yield return new WaitUntil(data.teleportParryTime, Game.NotPaused);
            monster.Position = randomPos;
            yield return PlayAnim(TELEPORT_IN);
            GoToIdleState();
        }

        IEnumerator TeleportToDestinationCR()
        {
            // With a valid path, the boss teleports to the path's last point after
            // teleportMoveTime unpaused seconds.
            if (monster.onPath&&monster.path!=null && monster.path.Length>0)
            {
                Vector2 pos = monster.path.LastElement();
                monster.StopPathing();
                yield return PlayAnim(TELEPORT);                
                yield return new WaitUntil(data.teleportMoveTime, Game.NotPaused);
                monster.Position = pos;                
                yield return PlayAnim(TELEPORT_IN);
            }
            // FinishPath is called whether or not a teleport happened.
            monster.FinishPath();
            
        }

        public void DoDamage()
        {
            // Damages players inside the monster's attack radius around its attack point. Blocks
            // are reported through OnPlayerBlocked.
            Game.DamagePlayersInRadius(monster.AttackPos, monster.monsterDef.offsets.attackRadius, monster, GetDamageData(), null, OnPlayerBlocked);
        }

        public void BookSlamDamage()
        {
            // A paper poof marks the slam point, and damage is bookSlamDamage scaled to the boss
            // level within bookSlamRadius.
            Vector2 pos = monster.AttackPos;
            Game.CreateGenEffectCirclePoof(pos, data.paperPoof	);
            Game.DamagePlayersInRadius(pos, data.bookSlamRadius, monster, data.bookSlamDamage.GetGrowthClone(monster.level), null, OnPlayerBlocked);
           }
        #endregion

    }

}
