/*
 * Drives the Naga boss's behaviour on top of BossHandler's state machine. At init it loads
 * NagaData from the boss definition and makes level-based damage copies. EnteredState then
 * dispatches on the state's name: it moves the boss, then plays an animation or starts a
 * coroutine, and most of these end by calling SetStateToSpecific with the idle id. The class
 * shares several pieces of state. The dashing flag is read by path animation and by the dust loop.
 * The turrets list is kept current by the turrets' death callbacks. The petrifySection effect is
 * created, used as a damage area, and killed at the next state entry. The public damage methods
 * are entry points that nothing in this class calls.
 */
using System.Collections;
using System.Collections.Generic;
using PRIDALIN;
using CALNEVEL;
using UnityEngine;

namespace CALNEVEL
{
    public class NagaBoss : BossHandler
    {
        /// <summary>
        /// Numeric state ids for SetStateToSpecific. IDLE_ID, STUNNED_ID and DEATH_ID are the ones
        /// this class jumps to directly.
        /// </summary>
        const int IDLE_ID = 0;
        const int STUNNED_ID = 1;
        const int OFFSET_STRIKE_ID = 6;
        const int DEATH_ID = 99;

        const string IDLE = "naga_idle";
        const string DEATH = "naga_death";
        const string LAUGH = "naga_laugh";
        const string STUNNED = "naga_stun";
        const string SLEEP_START = "naga_sleep_start";
        const string DASH = "naga_dash";
        const string ATTACK = "naga_attack";
        const string OFFSET_ATTACK = "naga_offset_attack";
        const string PETRIFY = "naga_petrify";
        const string POISON_STRIKE = "naga_poison_strike";
        const string SNAKE_ATTACK = "naga_snake_attack";
        const string SNAKE_SUMMON = "naga_snake_summon";
        const string SLITHER = "naga_snake_slither";
        const string INTRO_IDLE = "naga_intro_idle";
        const string INTRO_APPEAR = "naga_intro_appear";
        const string SLEEP_LOOP = "naga_sleep_loop";
        const string SLEEP_END = "naga_sleep_end";
        const string DASH_ATTACK = "naga_dash_attack";


        /// <summary>
        /// True once the monster's HP ratio is at or below the inherited one-third threshold. It is
        /// false when there is no monster.
        /// </summary>
        private bool IsMad
        {
            get
            {
                return monster != null && monster.CurrentHPRatio <= ONE_THIRDS_HP_RATIO;
            }
        }

        /// <summary>
        /// Every animation name this class plays is in this list. LoadInTinyAnimatorClips hands the
        /// list to the animator together with the definition's clip holder.
        /// </summary>
        readonly string[] CLIP_NAMES = new string[] {
            IDLE,
            DEATH,
            LAUGH,
            STUNNED,
            SLEEP_START,
            DASH,
            ATTACK,
            OFFSET_ATTACK,
            PETRIFY,
            POISON_STRIKE,
            SNAKE_ATTACK,
            SNAKE_SUMMON,
            SLITHER,
            INTRO_IDLE,
            INTRO_APPEAR,
            SLEEP_LOOP,
            SLEEP_END,
            DASH_ATTACK
        };

        /// <summary>
        /// Looped by PlayLoopingPreviewSequence.
        /// </summary>
        readonly string[] PREVIEW_SEQUENCE = new string[] {
            IDLE,
            ATTACK,
            IDLE,
            SNAKE_SUMMON,
            POISON_STRIKE,
            IDLE,
            SNAKE_SUMMON,
            LAUGH,
        };

        public NagaData data;
        string IdleAnim => IDLE;
        /// <summary>
        /// Turrets spawned by SnakeTurretsCR. Each one removes itself on death, and SNAKE_TURRETS
        /// only spawns a new pair when this list is empty.
        /// </summary>
        public List<Monster> turrets = new List<Monster>();
        /// <summary>
        /// Set only during the zigzag dash of OffsetStrikeCR. It makes OnPathStarted choose the
        /// dash animation and keeps DustEmitDashCR looping. Every state entry and the player's
        /// death clear it.
        /// </summary>
        public bool dashing;
        /// <summary>
        /// Level-based copies made in OnInit. The petrify and spike attacks use these instead of
        /// the asset's values.
        /// </summary>
        public DamageData finalPetrifyDamage;
        public DamageData finalSpikeDamage;
        /// <summary>
        /// Created by ShowpPetrifySection and used as the hit area by PetrifyDamage. It is killed
        /// on every state entry and at the end of PetrifyCR.
        /// </summary>
        public GenEffect petrifySection;

        public override void Awake()
        {
            base.Awake();
        }

        public override void OnInit()
        {
            base.OnInit();
            // The definition's additional data must be a NagaData asset, because the lines below
            // dereference it.
            data = bossDef.additionalBossData as NagaData;
            // Starts with no tracked turrets, so the first SNAKE_TURRETS entry spawns a pair.
            turrets.Clear();
            dashing = false;
            finalPetrifyDamage = data.petrifyDamage.GetGrowthClone(monster.level);
            finalSpikeDamage = data.spikeDamage.GetGrowthClone(monster.level);
            PlayAnim(INTRO_IDLE);
        }

        public override void OnTakeDamage(DamageData damageData)
        {
            base.OnTakeDamage(damageData);
        }

        public override void OnBlockedPlayerAttack()
        {
            base.OnBlockedPlayerAttack();
        }

        /// <summary>
        /// Undoes the invincibility set in OnPlayerDeath. The base method is not called here.
        /// </summary>
        public override void OnPlayerRevive()
        {
            Invincible = false;
        }

        /// <summary>
        /// Ends the current state, then laughs and turns invincible. Clearing dashing ends the dust
        /// loop, and StopCoroutines halts this boss's running attack coroutines.
        /// </summary>
        public override void OnPlayerDeath()
        {
            EndCurrentState();
            PlayAnim(LAUGH);
            Invincible = true;
            dashing = false;
            StopCoroutines();
        }

        public override void OnHitInvincible()
        {
            base.OnHitInvincible();
        }

        /// <summary>
        /// Does not call the base method here. It switches to the death state, and base.OnDeath
        /// runs only at the end of DeathSequenceCR.
        /// </summary>
        public override void OnDeath(Monster monster)
        {
            SetStateToSpecific((int)DEATH_ID);
        }

        /// <summary>
        /// Does nothing after death. Each new path restarts either the dash or the slither
        /// animation from its first frame, depending on dashing.
        /// </summary>
        public override void OnPathStarted()
        {
            if (died)
            {
                return;
            }

            if (dashing)
            {
                PlayAnimationFromStart(DASH, false);
            }
            else
            {
                PlayAnimationFromStart(SLITHER, false);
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

        /// <summary>
        /// Player input is turned back on only after the appear animation has finished.
        /// </summary>
        public override IEnumerator IntroCR()
        {
            yield return base.PlaySequence(new[]
            {
                INTRO_APPEAR
            });

            Game.playerCanUseInput = true;
        }

        /// <summary>
        /// Every entry first kills any leftover petrify effect and clears dashing, so nothing from
        /// the previous attack carries over. State names not matched below do nothing beyond the
        /// base method.
        /// </summary>
        public override void EnteredState(BossState state)
        {
            base.EnteredState(state);
            GenEffect.IfNotNullKill(ref petrifySection);
            dashing = false;
            switch (state.name)
            {
                case "IDLE":
                    // Idle moves to a randomly chosen home position and only then plays the idle
                    // loop.
                    GoToRandomHomePosition(() =>
                    {
                        PlayAnim(IDLE);
                    });
                    break;
                case "DEATH":
                    DeathSequence();
                    break;
                case "STUNNED":
                    StunBoss(STUNNED, GoToIdleState);
                    break;
                case "BASIC_MELEE":
                    GoToPlayer(() =>
                    {
                        PlayAnim(ATTACK, GoToIdleState);
                    });
                    break;
                case "POISON_STRIKE":
                    GoToPlayer(() =>
                    {
                      PlayAnim(POISON_STRIKE, GoToIdleState);
                    });
                    break;
                case "SLEEP":
                    GoToHomePos(() => StartCoroutine(SleepCR()));
                    break;
                case "SUMMON_SNAKES":
                    GoToHomePos(() => StartCoroutine(SummonSnakesCR()));
                    break;
                case "SPIKE_ATTACK":
                    GoToHomePos(() => StartCoroutine(SpikeStrikeCR()));
                    break;
                case "SNAKE_TURRETS":
                    // While turrets from an earlier cast are alive, the state ends immediately
                    // instead of spawning more.
                    if (turrets.Count == 0)
                    {
                        GoToHomePos(() => StartCoroutine(SnakeTurretsCR()));
                    }
                    else
                    {
                        EndCurrentState();
                    }
                    break;
                case "OFFSET_STRIKE":
                    GoToHomePos(() => StartCoroutine(OffsetStrikeCR()));
                    break;
                case "PETRIFY":
                    // Petrify does not walk home first, because PetrifyCR teleports the boss into
                    // place itself.
                    StartCoroutine(PetrifyCR());
                    break;
            }
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);
        }

        /// <summary>
        /// Used as the completion callback for most attacks.
        /// </summary>
        void GoToIdleState() => SetStateToSpecific((int)IDLE_ID);

        void PlayIdleAnim() ///naga_idle
        {
            PlayAnim(IdleAnim);
        }

        /// <summary>
        /// Clears stateChangingActive before the death coroutine runs.
        /// </summary>
        void DeathSequence()
        {
            stateChangingActive = false;
            StartCoroutine(DeathSequenceCR());
        }

        /// <summary>
        /// Passed as the blocked-attack callback to the melee and spike damage calls. When no state
        /// is active, the attack counts as blockable. A blockable attack gives a small shake and
        /// stuns the boss.
        /// </summary>
        private void OnPlayerBlocked()
        {
            if (currentState != null && currentState.canBeBlocked == false)
            {
                return;
            }
            CameraController.TinyScreenShake();
            SetStateToSpecific((int)STUNNED_ID);
        }

        /// <summary>
        /// Stops player input and kills every other living monster, which takes in summoned snakes
        /// and turrets, because the predicate excludes only this boss's instance id. It then plays
        /// the death animation and waits 0.4 unpaused seconds. Finally it restores input and waits
        /// one frame before the base death handling.
        /// </summary>
        IEnumerator DeathSequenceCR()
        {
            Game.player.CleanupSuperAbility();
            Game.player.PlayAnimForTime(Game.def.bossKillPlayerCheerTime, "cheer");
            Game.playerCanUseInput = false;
            ActorFactory.KillAllActiveMonsters((otherMonster) => otherMonster.IsAlive() && otherMonster.instanceId != monster.instanceId);
            Game.player.CleanupSuperAbility();
            yield return PlayAnim(DEATH);
            yield return new WaitUntil(0.4f, Game.NotPaused);
            monster.tinyAnimator.Stop();
            Game.playerCanUseInput = true;

            yield return null;
            base.OnDeath(monster);
        }

        /// <summary>
        /// After the start animation and sleepCastTime, it runs currentPhaseIndex + 1 wake pulses.
        /// Each pulse plays the end animation, waits sleepWaitTime, then returns to the loop. With
        /// phase index 1, a cast time of 1 and a wait of 0.5, that is 1 + 2 × 0.5 = 2 seconds.
        /// Pulses are skipped once the monster is dead.
        /// </summary>
        IEnumerator SleepCR()
        {
            yield return PlayAnim(SLEEP_START);
            PlayAnim(SLEEP_LOOP);
            yield return new WaitUntil(data.sleepCastTime, Game.NotPaused);
            int currentPhase = currentPhaseIndex + 1;
            for(int i = 0; i < currentPhase; i++)
            {
                if (monster.IsAlive())
                {
                    PlayAnim(SLEEP_END);
                    yield return new WaitUntil(data.sleepWaitTime, Game.NotPaused);
                    PlayAnim(SLEEP_LOOP);
                }
            }
            GoToIdleState();
        }

        IEnumerator SummonSnakesCR()
        {
            PlayAnim(SNAKE_SUMMON);
            float summonTime = data.summonSnakesCastTime / data.summonSnakeCount[currentPhaseIndex];
            int summoned = 0;
            // The area is centred on the boss's position plus summonBoundsPos. Each egg lands at a
            // random point inside it.
            Bounds b = new Bounds(transform.position.AddOffset(data.summonBoundsPos), data.summonBoundsSize);
            // The loop stops early if the boss dies. Eggs already dropped are started through
            // Game.StartCR with the fixed value 1006 and snakeBaseLevel.
            while (summoned < data.summonSnakeCount[currentPhaseIndex] && monster.IsAlive())
            {
                summoned++;
                Vector2 summonPos = b.RandomPointWithinBounds();
                Game.StartCR(Game.FallingMonsterEggCR(summonPos, data.eggFallArgs, 1006, data.snakeBaseLevel));
                yield return new WaitUntil(summonTime, Game.NotPaused);
            }
            yield return new WaitUntil(data.afterSummonWait, Game.NotPaused);
            GoToIdleState();
        }

        IEnumerator SpikeStrikeCR()
        {
            yield return PlayAnim(SNAKE_ATTACK);
            PlayAnim(SLEEP_LOOP);
            Vector2 spawnPosRight = transform.position.AddOffset(data.spikeSpawnPos);
            Vector2 spawnPosLeft = transform.position.AddOffset(data.spikeSpawnPos.FlipX());

            // Removes one of the three lanes at random and keeps the order of the other two. The
            // left snake targets the first remaining lane and the right snake the second. Removing
            // the centre sends them to the left and right lanes; removing the left sends them to
            // the centre and right lanes.
            Game.player.GetPlayerLanePositions(out Vector3 leftWorldPos, out Vector3 centerWorldPos, out Vector3 rightWorldPos);
            List<Vector3> randLanePositions = new List<Vector3>() {
                leftWorldPos,
                centerWorldPos,
                rightWorldPos
            };
            randLanePositions.RemoveAt(randLanePositions.RandomIndex());
            Game.StartCR(MovingUndergroundSnakeCR(spawnPosLeft, randLanePositions[0]));
            // Only the right-hand snake shakes the screen. Both snakes run through Game.StartCR,
            // and the boss goes idle after spikeStrikeCastTime whether or not they have finished.
            Game.StartCR(MovingUndergroundSnakeCR(spawnPosRight, randLanePositions[1], true));
            yield return new WaitUntil(data.spikeStrikeCastTime, Game.NotPaused);
            GoToIdleState();
        }

        /// <summary>
        /// The first step goes straight down. Each later direction keeps the x of the unit vector
        /// toward finalPos but sets y to -1, so every step drops by the full move and drifts
        /// sideways toward the target. The loop ends when the summed step sizes reach the starting
        /// straight-line distance, and the burst happens at curPos. Paused frames yield without
        /// advancing.
        /// </summary>
        IEnumerator MovingUndergroundSnakeCR(Vector2 startPos, Vector2 finalPos, bool screenShake = false)
        {
            Vector2 curPos = startPos;
            Vector2 lastEffectPos = curPos;
            Vector2 lastRockPos = curPos;
            Vector2 curDir = Vector2.down;
            float totalDistance = Vector2.Distance(curPos, finalPos);
            while (totalDistance > 0)
            {
                if (Game.NotPaused() == false)
                {
                    yield return null;
                    continue;
                }
                float move = Game.dt * data.spikeMoveSpeed;
                totalDistance -= move;
                curPos += curDir * move;
                float distBetweenEffects = Vector2.Distance(curPos, lastEffectPos);
                float distBetweenRocks = Vector2.Distance(curPos, lastRockPos);
                curDir = (finalPos - curPos).normalized.SetY(-1);
                // Rocks and pebble/dust effects are each spawned once the snake has travelled past
                // their spacing from the last spawn point.
                if (distBetweenRocks > data.spikeRockDist)
                {
                    Game.CreateGenEffect(curPos.RandomXYOffset(data.spikeRockSpawnOffset), GenEffectType.UndergroundSnake);
                    lastRockPos = curPos;
                }

                if (distBetweenEffects > data.spikeEffectDist)
                {
                    Game.CreateRandomPebble(curPos, UnityEngine.Random.Range(1, 2));
                    Game.CreateLargeDustParticles(UnityEngine.Random.Range(1, 2), curPos, curPos.AddY(-1f), 0.5f, 30f, 0.8f);
                    if (screenShake)
                    {
                        TinyScreenShake();
                    }
                    lastEffectPos = curPos;
                }
              
                yield return null;
            }
            // The background burst appears at once and the foreground after spikeBurstWait. If the
            // player is inside the radius at that moment, they are bounced. Damage is then applied
            // at spikeDamageWait and again at twice that, and each delayed call passes the same
            // position and radius again.
            Vector2 burstPos = curPos.AddOffset(data.spikeBurstPos);
            Game.CreateGenEffect(burstPos, GenEffectType.SnakeBurstBG);
            yield return new WaitUntil(data.spikeBurstWait, Game.NotPaused);
            GenEffect SnakeBurst = Game.CreateGenEffect(burstPos, GenEffectType.SnakeBurstFG);
            if (Game.PlayerOverlapCircle(burstPos, finalSpikeDamage.maximumRadius))
            {
                Game.player.Jump(data.spikeBurstJumpAmount);
                Game.DelayedFunction(() => Game.DamagePlayersInRadius(burstPos, finalSpikeDamage.maximumRadius, monster, finalSpikeDamage, null, OnPlayerBlocked)
                    , data.spikeDamageWait);
                Game.DelayedFunction(() => Game.DamagePlayersInRadius(burstPos, finalSpikeDamage.maximumRadius, monster, finalSpikeDamage, null, OnPlayerBlocked), data.spikeDamageWait * 2);
            }
        }

        /// <summary>
        /// After the cast time, two turrets spawn at mirrored offsets, with a random side first and
        /// the other 0.2 seconds later. The 0.4 second wait lets both spawn before idle. Each
        /// turret registers a death handler that removes it from the list.
        /// </summary>
        IEnumerator SnakeTurretsCR()
        {
            PlayAnim(SNAKE_SUMMON);
            yield return new WaitUntil(data.snakeTurretCastTime, Game.NotPaused);
            Vector2 spawnPosRight = transform.position.AddOffset(data.snakeTurretPos);
            Vector2 spawnPosLeft = transform.position.AddOffset(data.snakeTurretPos.FlipX());
            MonsterDef turretDef = Game.def.MonsterDefs.GetDefOfId(1005);
            bool rightFirst = Utils.Random.Bool();
            Game.DelayedFunction(() => { 
                Monster turretRight = ActorFactory.CreateMonster(turretDef, data.snakeTurretBaseLevel, Game.player.currentArea.id, spawnPosRight);
                turrets.Add(turretRight);
                turretRight.OnDeath += (Monster monster) =>
                {
                    turrets.Remove(turretRight);
                };
                Game.CreateRandomPebble(spawnPosRight, UnityEngine.Random.Range(1, 3));
                 Game.CreateLargeDustParticles(UnityEngine.Random.Range(1, 3), spawnPosRight, spawnPosRight.AddY(1f), 0.5f, 30f, 0.8f);
                TinyScreenShake();
            }, rightFirst ? 0 : 0.2f);
            Game.DelayedFunction(() => {
                Monster turretLeft = ActorFactory.CreateMonster(turretDef, data.snakeTurretBaseLevel, Game.player.currentArea.id, spawnPosLeft);
                turrets.Add(turretLeft);
                turretLeft.OnDeath += (Monster monster) =>
                {
                    turrets.Remove(turretLeft);
                };
                Game.CreateRandomPebble(spawnPosLeft, UnityEngine.Random.Range(1, 3));
                Game.CreateLargeDustParticles(UnityEngine.Random.Range(1, 3), spawnPosLeft, spawnPosLeft.AddY(1f), 0.5f, 30f, 0.8f);
                     TinyScreenShake();
                  }, rightFirst ? 0.2f : 0);
            yield return new WaitUntil(0.4f, Game.NotPaused);
            GoToIdleState();
        }

        /// <summary>
        /// Dashes in a zigzag across the outer lanes toward the player's row. With a start y of 10
        /// and an end y of 1, the spacing is 3. The boss goes to y 7 on the starting side, y 4 on
        /// the opposite side, and y 1 back on the starting side. Dashing is set before moving, so
        /// paths use the dash animation and the dust loop runs.
        /// </summary>
        IEnumerator OffsetStrikeCR()
        {
            Game.player.GetPlayerLanePositions(out Vector3 leftWorldPos, out Vector3 centerWorldPos, out Vector3 rightWorldPos);
            bool leftStart = Utils.Random.Bool();

            float leftX = leftWorldPos.x;
            float rightX = rightWorldPos.x;

            float startY = monster.Position.y;
            float endY = centerWorldPos.y;
            float totalYDist = Mathf.Abs(startY - endY);
            float ySpacing = totalYDist / 3;
            Vector2 first = new Vector2(leftStart ? leftX : rightX, startY - ySpacing);
            Vector2 second = new Vector2(leftStart ? rightX : leftX, startY - (ySpacing * 2));
            Vector2 final = new Vector2(leftStart ? leftX : rightX, endY);
            dashing = true;
            monster.SetMoveSpeedModifier(data.speedModifier);
            Game.StartCR(DustEmitDashCR());
            TinyScreenShake();
            yield return GoToPosCR(first);
            TinyScreenShake();
            yield return GoToPosCR(second);
            TinyScreenShake();
            yield return GoToPosCR(final);
            dashing = false;
            yield return PlayAnim(DASH_ATTACK);
            GoToIdleState();
        }

        /// <summary>
        /// Emits dust each time the timer reaches dustEmitTime while not paused. It exits once
        /// dashing is cleared by the dash finishing, a state entry, or the player's death.
        /// </summary>
        IEnumerator DustEmitDashCR()
        {
            float curTime = 0f;
            while(dashing)
            {
                curTime += Game.dt;
                if (Game.NotPaused() && curTime >= data.dustEmitTime)
                {
                    curTime = 0;
                    Vector2 pos = monster.Position;
                    Game.CreateLargeDustParticles(UnityEngine.Random.Range(1, 2), pos, pos.AddY(-1), 0.5f, 30f, 0.8f);
                }
                yield return null;
            }
        }

        /// <summary>
        /// Teleports to one of the player's mid lanes, chosen at random. It uses that lane's x and
        /// the left lane's y plus petrifyOffsetY, then plays the petrify animation and returns to
        /// idle.
        /// </summary>
        IEnumerator PetrifyCR()
        {
            Game.player.GetPlayerMidLanes(out Vector2 left, out Vector2 right);
            bool doLeft = Utils.Random.Bool();
            Vector3 finalPos = new Vector3(doLeft ? left.x : right.x, left.y + data.petrifyOffsetY);
            yield return monster.InstaGoTo(finalPos);
            yield return PlayAnim(PETRIFY);
            GoToIdleState();
            GenEffect.IfNotNullKill(ref petrifySection);
        }

        public void DoDamage()
        {
            // A melee hit at the monster's attack point and radius. A block stuns the boss.
            Game.DamagePlayersInRadius(monster.AttackPos, monster.monsterDef.offsets.attackRadius, monster, GetDamageData(), null, OnPlayerBlocked);
        }

        /// <summary>
        /// Scales the base damage by zigzagDamageModifier and marks it absolute. No blocked
        /// callback is passed, so blocking this hit does not stun.
        /// </summary>
        public void DoDashDamage()
        {
            DamageData dashDamage = GetDamageData(true);
            dashDamage.amount *= data.zigzagDamageModifier;
            dashDamage.useAbsoluteDamage = true;
            Vector2 _attackPos = transform.position.AddOffset(data.zigzagPosition);
            Game.DamagePlayersInRadius(_attackPos ,data.zigzagRadius, monster, dashDamage);
                    float time = 0;
            // The debug gizmo removes itself after about 0.2 seconds of accumulated
            // Time.deltaTime. The delegate is declared first so the lambda can refer to itself.
            System.Action gizmo = null;
            gizmo = () =>
            {
                Gizmos.color = Color.magenta;
                Gizmos.DrawWireSphere(_attackPos, data.zigzagRadius);
                time += Time.deltaTime;
                if (time > 0.2f)
                {
                    Game.debugGizmoActions.Remove(gizmo);
                }
            };
            Game.debugGizmoActions.Add(gizmo);
        }

        public void DoPoisonDamage()
        {
            // Poison is applied only in the hit callback, with a strength of level × multiplier
            // truncated to an int.
            float poisonLevel = monster.level * data.poisonStatusMultiplier;
            Game.DamagePlayersInRadius(monster.AttackPos, monster.monsterDef.offsets.attackRadius, monster, GetDamageData(true), () => {
                Game.player.AddStatusEffect(new StatusEffect(StatusEffectType.Poison, this, (int)poisonLevel));
            });
        }

        public void SleepProjectile()
        {
            EnemyProjectile proj = Game.CreateEnemyProjectile(transform.position.ModY(data.sleepProjCastY), EnemyProjectileType.SleepProjectile, monster, data.sleepDamage);
            proj.onHitPlayer = (player) =>
            {
                // On a projectile hit, sleep is applied with the monster's level as its strength.
                player.AddStatusEffect(new StatusEffect(StatusEffectType.Sleep, this, monster.level));
            };
        }

        public void ShowpPetrifySection()
        {
            petrifySection = Game.CreateGenEffect(monster.transform.position.AddOffset(data.petrifyFXOffset), GenEffectType.PetrifySection);
            // Synced to the boss animator's time so the effect's frames line up with the petrify
            // animation.
            petrifySection.Sprite_TinyAnimator.SyncTime(monster.tinyAnimator);
        }

        public void PetrifyDamage()
        {
            // Does nothing unless ShowpPetrifySection has created the effect. Players inside the
            // effect sprite's bounds take damage and are stunned at the monster's level.
            if(petrifySection != null)
            {
                Game.DamagePlayersInBounds(petrifySection.Sprite_SpriteRenderer.bounds, monster, 
                    finalPetrifyDamage, () => {
                     Game.player.AddStatusEffect(new StatusEffect(StatusEffectType.Stun, this, monster.level));
                }); 
            }
        }
    }
}
