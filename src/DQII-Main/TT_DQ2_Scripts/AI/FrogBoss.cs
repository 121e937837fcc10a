/*
 * Boss controller for the frog king. OnInit takes its FrogData from the boss definition, and
 * everything after that reads from it. EnteredState handles each state by name: it moves the boss
 * to a home position or to the player, plays an attack clip, and that clip's completion callback
 * returns to the idle state. The clips themselves call DoDamage, StartTongue, VomitSpawn and
 * SpawnBile to do the actual hits and spawns. RollCR and TongueShootCR run the rollout and tongue
 * attacks. They share the dashing flag and the tongue effect fields with EnteredState, which
 * resets all three on every state change.
 */
namespace CALNEVEL
{
    using System.Collections;
    using CALNEVEL.Utils;
    using UnityEngine;

    public class FrogBoss : BossHandler
    {
        public FrogData data;
        public GenEffect tongueMid, tongueTip;
        public bool dashing;

        /// <summary>
        /// LoadInTinyAnimatorClips registers these names from the boss's clip holder. A clip name
        /// left out of this list is not loaded by that call.
        /// </summary>
        private readonly string[] CLIP_NAMES = new string[]
        {
            IDLE_CALM,
            IDLE_MAD,
            DEATH,
            WALK,
            CRY,
            BITE,
            BAD_BREATH_CHARGE,
            BAD_BREATH,
            SPIT_START,
            SPIT,
            ROLE_START,
            ROLE,
            TONGUE_LASH,
            TONGUE_LASH_LONG,
            VOMIT,
            HIT,
        };
        /// <summary>
        /// Played in a loop by PlayLoopingPreviewSequence.
        /// </summary>
        private readonly string[] PREVIEW_SEQUENCE = new string[]
        {
            IDLE_CALM,
            IDLE_MAD,
            BITE,
            TONGUE_LASH,
            IDLE_CALM,
            WALK,
            ROLE_START,
            ROLE,
            CRY
        };

        /// <summary>
        /// False while there is no monster. Otherwise true once the HP ratio is at or below
        /// ONE_THIRDS_HP_RATIO, and IdleAnim then switches to the angry idle.
        /// </summary>
        private bool IsMad => monster != null && monster.CurrentHPRatio <= ONE_THIRDS_HP_RATIO;
        private string IdleAnim => IsMad ? IDLE_MAD : IDLE_CALM;

        /// <summary>
        /// These ids are passed to SetStateToSpecific. GoToIdleState uses IDLE_ID, OnPlayerBlocked
        /// uses STUNNED_ID, and OnDeath uses DEATH_ID.
        /// </summary>
        const int IDLE_ID = 0;
        const int STUNNED_ID = 1;
        const int DEATH_ID = 99;

        const string IDLE_CALM = "koro_king_idle";                              //  Calm Idle
        const string IDLE_MAD = "koro_king_idle_anger";                         //  Mad Idle
        const string DEATH = "koro_king_death";                                 //  Death Animation
        const string WALK = "koro_king_jump";                                   //  Hopping around animation (straight jump, looping)
        const string CRY = "koro_king_cry";                               //  After landing in the wall from his roll, he should cry/shake. Then he can respond normally.
        // +attacks
        const string BITE = "koro_king_bite";                                   //  Bite attack
        const string BAD_BREATH_CHARGE = "koro_king_bad_breath_charge";         //  Buildup the the Bad Breath
        const string BAD_BREATH = "koro_king_bad_breath";                       //  Bad breath
        const string SPIT_START = "koro_king_bile_spit_start";                  //  Start of the Bile Spit
        const string SPIT = "koro_king_bile_spit";                              //  Bile Spit
        const string ROLE_START = "koro_king_roleout_start";                      //  Rolling start
        const string ROLE = "koro_king_roleout";                                //  Rolling
        const string TONGUE_LASH = "koro_king_tongue_lash";
        const string TONGUE_LASH_LONG = "koro_king_tongue_lash_long";
        const string VOMIT = "koro_king_vomit";                            //  spawn baby frogs
        const string HIT = "koro_king_hit";

        public override void Awake()
        {
            base.Awake();
        }

        public override void OnInit()
        {
            base.OnInit();
            // The `as` cast gives null if the boss definition holds some other data type, and
            // every later read of data would then fail.
            data = bossDef.additionalBossData as FrogData;
            PlayAnim(IDLE_CALM);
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
            Invincible = false;
        }

        /// <summary>
        /// EndCurrentState and StopCoroutines halt any attack or roll in progress, and the boss
        /// stays invincible until OnPlayerRevive clears the flag.
        /// </summary>
        public override void OnPlayerDeath()
        {
            EndCurrentState();
            PlayAnim(SPIT_START);
            Invincible = true;
            StopCoroutines();
        }

        public override void OnHitInvincible()
        {
            base.OnHitInvincible();
        }

        /// <summary>
        /// This does not call base.OnDeath straight away. DeathSequenceCR calls it only after the
        /// fade-out finishes.
        /// </summary>
        public override void OnDeath(Monster monster)
        {
            SetStateToSpecific(DEATH_ID);
        }

        /// <summary>
        /// The dashing flag chooses the looping roll clip over the hop clip whenever path movement
        /// starts.
        /// </summary>
        public override void OnPathStarted()
        {
            if (died)
                return;

            if (dashing)
            {
                PlayAnimationFromStart(ROLE);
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

        /// <summary>
        /// Input is handed back only after the calm idle clip has finished and one more frame has
        /// passed.
        /// </summary>
        public override IEnumerator IntroCR()
        {
            yield return PlayAnim(IDLE_CALM);
            yield return null;
            Game.playerCanUseInput = true;
        }

        //  First thing that's called from a hook on states
        public override void EnteredState(BossState state)
        {
            base.EnteredState(state);

            // Cleanup runs before any new state starts. It kills tongue effects left by an
            // interrupted TongueShootCR, clears dashing, and undoes the enlarged scale from
            // RollCR's wall phase.
            GenEffect.IfNotNullKill(ref tongueMid);
            GenEffect.IfNotNullKill(ref tongueTip);
            dashing = false;
            monster.transform.localScale = new Vector3(1f, 1f);
            // Each attack case moves first, plays its clip in the arrival callback, and returns to
            // IDLE_ID in that clip's completion callback. STUNNED and any unlisted name do
            // nothing, so the boss stays in that state until something else changes it.
            switch (state.name)
            {
                case "IDLE":
                    // IdleAnim is read when the callback runs, so calm or angry idle is chosen on
                    // arrival, not on entry.
                    GoToRandomHomePosition(() => PlayAnim($"{IdleAnim}"));
                    break;

                case "BITE":
                    GoToPlayer(() => PlayAnim($"{BITE}", () => GoToIdleState()));
                    break;

                case "TONGUE_LASH":
                    GoToPlayer( () => PlayAnim(TONGUE_LASH, () => GoToIdleState()) );
                    break;

                case "SHOOT_BILE":
                    // Random.Bool picks whether the spit is fired from a home position or next to
                    // the player. TONGUE_LASH_LONG below makes the same kind of choice.
                    if (CALNEVEL.Utils.Random.Bool())
                    {
                        GoToRandomHomePosition( () => PlayAnim(SPIT, () => GoToIdleState()) );
                    }
                    else
                    {
                        GoToPlayer( () => PlayAnim(SPIT, () => GoToIdleState()) );
                    }
                    break;

                case "VOMIT":
                    GoToRandomHomePosition( () => PlayAnim(VOMIT, () => GoToIdleState()) );
                    break;

                case "ROLLOUT":
                    // RollCR has no completion callback here because it calls GoToIdleState itself
                    // when it ends.
                    GoToPlayer( () => StartCoroutine(RollCR()) );
                    break;

                case "TONGUE_LASH_LONG":
                    if (CALNEVEL.Utils.Random.Bool() )
                    {
                        GoToPlayer( () => PlayAnim(TONGUE_LASH_LONG, () => GoToIdleState()) );
                    }
                    else
                    {
                        GoToRandomHomePosition( () => PlayAnim(TONGUE_LASH_LONG, () => GoToIdleState()) );
                    }
                    break;

                case "DEATH":
                    DeathSequence();
                    break;

                case "STUNNED":
                    break;
            }
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);
        }

        //  End current state and go back to idle
        private void GoToIdleState()
        {
            SetStateToSpecific(IDLE_ID);
        }

        private void PlayIdleAnim()
        {
            PlayAnim(IdleAnim);
        }

        /// <summary>
        /// stateChangingActive is turned off before the death coroutine starts.
        /// </summary>
        private void DeathSequence()
        {
            stateChangingActive = false;
            StartCoroutine(DeathSequenceCR());
        }

        /// <summary>
        /// Passed to DoDamage as the blocked callback. It stuns only when there is no current state
        /// or the current state allows blocking.
        /// </summary>
        private void OnPlayerBlocked()
        {
            if (currentState == null || currentState.canBeBlocked)
            {
                CameraController.TinyScreenShake();
                SetStateToSpecific(STUNNED_ID);
            }
        }

        private IEnumerator RollCR()
        {
            // The roll runs straight down from the current position to the bottom of the camera's
            // world bounds. cryPos takes a random player lane position, moves its x to the roll
            // column, and adds cryOffset.
            Vector2 startPos = monster.Position;
            Vector2 endPos = startPos.SetY(CameraController.worldBounds.min.y);
            Vector2 cryPos = Game.player.RandomPlayerLanePos().SetX(endPos.x).AddOffset(data.cryOffset);

            // Waits for the roll start clip. Only then does it set dashing, leave path control and
            // become invincible.
            yield return PlayAnim(ROLE_START);
            dashing = true;
            monster.onPath = false;

            Invincible = true;

            float t = 0f;
            float curDustTime = 0f;
            bool dealtDamage = false;
            bool hitBottomOfScreen = false;

            PlayAnim(ROLE);

            // Example: with rollTime 1 and a dt of 0.25, the loop yields at t = 0.25, 0.5 and
            // 0.75. At t = 1.0 the impact branch runs without a yield and the loop exits in that
            // same frame. If rollTime is 0 or less, the body never runs and the wall phase is
            // skipped.
            while (t < data.rollTime)
            {
                t += Game.dt;

                curDustTime += Game.dt;
                // Dust appears every dustEmitTime seconds of roll time. With 0.5, that is at t =
                // 0.5 and t = 1.0.
                if (curDustTime >= data.dustEmitTime)
                {
                    curDustTime = 0f;
                    Vector2 pos = monster.Position;
                    Game.CreateLargeDustParticles(UnityEngine.Random.Range(1, 2), pos, pos.AddY(-1f), 0.5f, 30f, 0.8f, true);
                }

                float progress = Mathf.Clamp01(t / data.rollTime);
                // If the curve is missing or has no keys, progress is used as is, so the motion is
                // linear. LerpUnclamped lets curve values outside 0 to 1 overshoot the path.
                float animVal = data.rollCurve != null && data.rollCurve.length > 0 ? data.rollCurve.Evaluate(progress) : progress;

                Vector2 finalPos = Vector2.LerpUnclamped(startPos, endPos, animVal);
                monster.Position = finalPos;

                // The hitbox follows the boss every frame, but the dealtDamage latch allows only
                // one hit per roll. That hit uses data.tongueDamage grown to the monster's level
                // and pushes the player out of their lane.
                Bounds b = new Bounds(monster.Position.AddOffset(data.rollHitBoxOffset), data.rollHitBoxSize);
                if (!dealtDamage)
                {
                    //  deals damage to the player
                    if (b.Contains(Game.player.CenterPos))
                    {
                        dealtDamage = true;
                        Game.player.TakeDamage(data.tongueDamage.GetGrowthClone(monster.level));
                        Game.player.ForcePlayerOutOfCurrentLane();
                        CameraController.MediumScreenShake();
                        Audio.PlaySound(SoundFXType.BattleExplosion);
                    }
                }

                // Reaching rollTime means the boss has hit the bottom of the screen. That sets the
                // flag that starts the wall phase below.
                if (t >= data.rollTime)
                {
                    dashing = false;
                    Game.CreateLargeDustParticles(3, monster.BodyPos, monster.BodyPos + Vector3.up, 0.5f, 30f, 0.8f, true);
                    Game.CreateRandomPebble(monster.BodyPos);
                    CameraController.LargeScreenShake();

                    hitBottomOfScreen = true;
                }
                else
                {
                    yield return null;
                }

            }

            dashing = false;

            // Wall phase: over hitWallTime the boss moves from the bottom to cryPos and grows. The
            // final frame skips the yield, plays impact effects, ends invincibility and starts the
            // cry clip.
            if (hitBottomOfScreen)
            {
                Audio.PlaySound(SoundFXType.BattleExplosion);
                PlayAnim(HIT);
                t = 0f;

                startPos = monster.Position;
                while (t < data.hitWallTime)
                {
                    t += Game.dt;
                    float progress = Mathf.Clamp01(t / data.hitWallTime);
                    float animVal = data.gotoCryPosCurve != null && data.gotoCryPosCurve.length > 0 ? data.gotoCryPosCurve.Evaluate(progress) : progress;
                    float scaleVal = data.cryScaleCurve != null && data.cryScaleCurve.length > 0 ? data.cryScaleCurve.Evaluate(progress) : progress;
                    Vector2 finalPos = Vector2.LerpUnclamped(startPos, cryPos, animVal);
                    // Example: with maxAirScale 2 and a scale curve value of 0.5, the scale is 2.
                    // With no scale curve the value is progress, so the scale ends at 3 until the
                    // reset at the end of the roll.
                    float finalScale = 1f + scaleVal * data.maxAirScale;
                    monster.Position = finalPos;
                    monster.transform.localScale = new Vector3(finalScale, finalScale);
                    if (t < data.hitWallTime)
                    {
                        yield return null;
                    }
                    else
                    {
                        Game.CreateLargeDustParticles(3, monster.BodyPos, monster.BodyPos + Vector3.up, 0.5f, 30f, 0.8f, true);
                        Game.CreateRandomPebble(monster.BodyPos);
                        CameraController.MediumScreenShake();
                        Invincible = false;

                        PlayAnim(CRY);
                    }
                }
            }

            // The extra cry wait of cryTime seconds happens only when the roll missed the player.
            // After a hit the boss goes straight back to idle.
            if (!dealtDamage)
            {
                t = 0f;

                while (t < data.cryTime)
                {
                    t += Game.dt;
                    if (t < data.cryTime)
                    {
                        yield return null;
                    }
                }
            }

            monster.transform.localScale = new Vector3(1f, 1f);
            GoToIdleState();
        }

        /// <summary>
        /// The death sequence: the player cheers and loses input, all other living monsters are
        /// killed, the death clip and palette animation play, and explosions spawn. The sprite then
        /// fades out and is cleared, input returns, and base.OnDeath runs one frame later.
        /// </summary>
        private IEnumerator DeathSequenceCR()
        {
            //  Stop the player's super if they have any
            Game.player.CleanupSuperAbility();
            Game.player.PlayAnimForTime(Game.def.bossKillPlayerCheerTime, "cheer");
            Game.playerCanUseInput = false;
            // Only this boss is left out, matched by instanceId. Monsters that are already dead
            // are skipped.
            ActorFactory.KillAllActiveMonsters(otherMonster => otherMonster.IsAlive() && !(otherMonster.instanceId == monster.instanceId));
            Game.player.CleanupSuperAbility();
            yield return PlayAnim(DEATH);

            monster.PlayPaletteAnim(Game.Def.animPaletteDefs.redYellowAnim);

            yield return new WaitUntil(0.2f, Game.NotPaused);
            //  Special effects explosion
            Game.StartCR(Game.SpawnGeneffectsInRadiusCR(GenEffectType.PerkExplosion, monster.BodyPos, 3.2f, 4f, 0.2f, 0.2f, MediumScreenShake));
            yield return new WaitUntil(0.4f, Game.NotPaused);
            yield return Coroutines.Fade(monster.spriteRenderer, 1f, 0f, 4f);
            monster.tinyAnimator.Stop();
            monster.spriteRenderer.sprite = null;
            Game.playerCanUseInput = true;
            yield return null;
            // Called last so the base death handling comes after the visuals and the return of
            // input.
            base.OnDeath(monster);
        }

        /// <summary>
        /// Started from the tongue start animation event. Both effects spawn at the boss position
        /// plus tongueOffset and last tongueTime seconds. EnteredState also kills them if the state
        /// changes mid-shot.
        /// </summary>
        private IEnumerator TongueShootCR()
        {
            tongueTip = Game.CreateGenEffect(monster.Position.AddOffset(data.tongueOffset), GenEffectType.TongueTip);
            tongueMid = Game.CreateGenEffect(monster.Position.AddOffset(data.tongueOffset), GenEffectType.TongueMid);

            bool dealtDamage = false;

            float t = 0f;
            while (t < data.tongueTime)
            {
                t += Game.dt;
                float progress = Mathf.Clamp01(t / data.tongueTime);
                float animVal = data.tongueCurve != null && data.tongueCurve.length > 0 ? data.tongueCurve.Evaluate(progress) : progress;
                // Only the mid segment's Y scale is animated. Example: with min 1, max 40 and a
                // curve value of 0.5, the Y scale is 20.5. X is taken from the effect's own
                // transform.
                float finalScale = Mathf.Lerp(data.tongueScaleMin, data.tongueScaleMax, animVal);
                tongueMid.Sprite_T.localScale = new Vector3(tongueMid.transform.localScale.x, finalScale);

                //  check for player collision
                Bounds b = tongueMid.Sprite_SpriteRenderer.bounds;
                if (!dealtDamage)
                {
                    // Hits are checked against the stretched sprite's renderer bounds and latched,
                    // so the player is hurt at most once per shot.
                    if (b.Intersects(Game.player.Body_SpriteRenderer.bounds))
                    {
                        dealtDamage = true;
                        Game.player.TakeDamage(data.tongueDamage.GetGrowthClone(monster.level));
                        Game.player.ForcePlayerOutOfCurrentLane();
                    }
                }

                // The tip is placed at the bottom centre of the mid segment's bounds, so it
                // follows the end of the tongue as it stretches.
                Vector2 bot = new Vector2(b.center.x, b.min.y);
                tongueTip.transform.position = bot;

                if (t < data.tongueTime)
                {
                    yield return null;
                }
            }

            GenEffect.IfNotNullKill(ref tongueMid);
            GenEffect.IfNotNullKill(ref tongueTip);
        }

        //  ANIM EVENT FUNCTIONS

        //  anim call: bite
        public void DoDamage()
        {
            // Called from the bite clip. The radius comes from the monster definition's offsets,
            // and a block triggers OnPlayerBlocked.
            Game.DamagePlayersInRadius(monster.AttackPos, monster.monsterDef.offsets.attackRadius, monster, GetDamageData(), playerBlocked: OnPlayerBlocked);
        }

        //  anim call: tongue start
        public void StartTongue()
        {
            StartCoroutine(TongueShootCR());
        }

        public void VomitSpawn()
        {
            int frogToSpawn = -1;
            // The phase index picks which monster definition id to spawn and how many are taken
            // from baseSpawnCount. Phase 0 and any unlisted phase use the full count, phase 1 one
            // fewer, and phase 2 two fewer. With baseSpawnCount 1 at phase 2, the count is -1 and
            // nothing spawns.
            int spawnCount = data.baseSpawnCount;
            switch (currentPhaseIndex)
            {
                case 0:
                    frogToSpawn = 1011;
                    spawnCount += 0;
                    break;

                case 1:
                    frogToSpawn = 1012;
                    spawnCount -= 1;
                    break;

                case 2:
                    frogToSpawn = 1013;
                    spawnCount -= 2;
                    break;

                default:
                    frogToSpawn = 1011;
                    spawnCount += 0;
                    break;
            }

            if (frogToSpawn != -1)
            {
                // Each spawn point is picked at once, at random inside the vomit box around the
                // boss. If the definition id is not found, that spawn is skipped.
                for (int i = 0; i < spawnCount; i++)
                {
                    var bounds = new Bounds(monster.Position.AddOffset(data.vomitSpawnOffset), data.vomitSpawnSize);
                    MonsterDef frogToSpawnDef = Game.Def.MonsterDefs.GetDefOfId(frogToSpawn);
                    if (frogToSpawnDef != null)
                    {
                        Vector2 basePos = bounds.RandomPointWithinBounds();
                        // Spawn i is delayed by i × 0.1 seconds, so the third baby appears 0.2
                        // seconds after the first. The boss level and the player's area are read
                        // when each delayed spawn runs.
                        Game.DelayedFunction(() =>
                        {
                            //  Instantiate the baby frog
                            Monster baby = ActorFactory.CreateMonster(frogToSpawnDef, monster.level, Game.player.currentArea.id, basePos);
                            //  Push the baby frog in the vomit direction
                            //  could instead just call ActorFactory.DoKnockBackToMonster but this wants more control over the force strength and adds more force custom values to the defs
                            float randF = UnityEngine.Random.Range(0f, data.vomitForce.x);
                            // The sideways push is a random amount from 0 to vomitForce.x, passed
                            // through RandFlip. The vertical part of vomitForce is kept as set.
                            float pwrX = randF.RandFlip();
                            baby.AddForce(data.vomitForce.SetX(pwrX), data.vomitTime, data.vomitDeccel);
                            baby.tinySprite.Highlight(in data.vomitFlash);
                        }, i * 0.1f);
                    }
                }
            }
        }

        /// <summary>
        /// Called from the spit clip. The bile damage is grown to the boss's level.
        /// </summary>
        public void SpawnBile()
        {
            Game.CreateEnemyProjectile(monster.Position.AddOffset(data.bileSpawnOffset), EnemyProjectileType.BileProjectile, monster, damage: data.bileDamage.GetGrowthClone(monster.level));
        }
    }
}
