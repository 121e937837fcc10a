/*
 * Drives the basilisk boss fight. When the base handler enters a state, EnteredState matches the
 * state's name, moves the boss to the player or to a home position, and plays the attack clip;
 * most clips then return the boss to idle when they end. Burrow attacks run as coroutines that set
 * isUnderground while the boss travels below ground, and that flag also keeps the dust coroutine
 * running. Acid clouds are kept in a list that Tick advances every frame. Death is staged by a
 * coroutine that calls the base death handling only after the fade-out finishes.
 */
using System.Collections;
using System.Collections.Generic;
using CALNEVEL.Utils;
using UnityEngine;
using static CALNEVEL.Game;

namespace CALNEVEL
{
    public class BasiliskBoss : BossHandler
    {
        #region Constants
        /// <summary>
        /// State ids passed to SetStateToSpecific; EnteredState itself dispatches on the entered
        /// state's name rather than on these ids.
        /// </summary>
        const int IDLE_ID = 0;
        const int STUNNED_ID = 1;
        const int DEATH_ID = 99;

        const string IDLE = "basilisk_idle";
        const string DEATH = "basilisk_death";
        const string WALK = "basilisk_walk";
        const string ACID_BREATH = "basilisk_acid_breath";
        const string ANTICIPATE = "basilisk_anticipate";
        const string ATTACK1 = "basilisk_attack_1";
        const string ATTACK2 = "basilisk_attack_2";
        const string BURROW_DOWN = "basilisk_burrow_down";
        const string UN_BURROW_ATTACK_3 = "basilisk_unburrow_attack_3";
        const string UN_BURROW_ATTACK_4 = "basilisk_unburrow_attack_4";
        const string UN_BURROW_TO_IDLE = "basilisk_unburrow_idletransition";
        const string TAIL_SWIPE = "basilisk_tailswipe";
        const string UNDERGROUND = "basilisk_underground";
        const string STUNNED = "basilisk_stunned";

        /// <summary>
        /// Clip names registered with the animator on load; every PlayAnim call in this class uses
        /// one of these names.
        /// </summary>
        readonly string[] CLIP_NAMES = new string[] { IDLE, DEATH, WALK, ACID_BREATH, ANTICIPATE, ATTACK1, ATTACK2, BURROW_DOWN, UN_BURROW_ATTACK_3, UN_BURROW_ATTACK_4, UN_BURROW_TO_IDLE, TAIL_SWIPE, UNDERGROUND, STUNNED };
        /// <summary>
        /// Played on a loop by PlayLoopingPreviewSequence: two surface attacks, then a burrow bite,
        /// then a burrow back to idle.
        /// </summary>
        readonly string[] PREVIEW_SEQUENCE = new string[] { IDLE, ATTACK1, IDLE, ATTACK2, BURROW_DOWN, UN_BURROW_ATTACK_3, BURROW_DOWN, UN_BURROW_TO_IDLE };
        #endregion


        #region Properties

        private bool IsMad => monster != null && monster.CurrentHPRatio <= ONE_THIRDS_HP_RATIO;

        private string IdleAnim => IDLE;
        #endregion


        #region Fields
        public BasiliskData data;
        /// <summary>
        /// Acid clouds still in flight; Tick advances them, and they are cleared on entering a
        /// state once the boss or the player is dead.
        /// </summary>
        public List<MovingHazard> acidClouds = new List<MovingHazard>();
        public GenEffect petrifySection;
        /// <summary>
        /// Level-scaled copy of data.knockupDamage built in OnInit; its maximumRadius also sets the
        /// reach of the eruption.
        /// </summary>
        public DamageData knockupDamage;
        /// <summary>
        /// True while the boss travels underground; DustEmitCR loops only while it is set, and
        /// OnPathStarted skips the walk clip.
        /// </summary>
        public bool isUnderground;
        #endregion


        public override void Awake()
        {
            base.Awake();
        }


        public override void OnInit()
        {
            base.OnInit();
            // The boss definition's extra data must be a BasiliskData; otherwise data is null and
            // the next line throws.
            data = bossDef.additionalBossData as BasiliskData;
            isUnderground = false;
            knockupDamage = data.knockupDamage.GetGrowthClone(monster.level);
            PlayAnim(IDLE);
        }

        public override void OnTakeDamage(DamageData damageData)
        {
            base.OnTakeDamage(damageData);
        }

        public override void OnBlockedPlayerAttack()
        {
            base.OnBlockedPlayerAttack();
        }

        Vector3 GroundEruptionPos = Vector3.zero;

        public override void OnPlayerRevive()
        {
            Invincible = false;
        }

        public override void OnPlayerDeath()
        {
            // Ends the running state, stops the boss's coroutines and leaves it invincible in the
            // anticipate pose until OnPlayerRevive clears the flag.
            EndCurrentState();
            PlayAnim(ANTICIPATE);
            Invincible = true;
            StopCoroutines();
        }

        public override void OnHitInvincible()
        {
            base.OnHitInvincible();
        }

        public override void OnDeath(Monster monster)
        {
            // Only switches state; the DEATH state runs DeathSequence, and base.OnDeath is called
            // at the end of that coroutine rather than here.
            SetStateToSpecific(DEATH_ID);
        }

        /// <summary>
        /// Starts the walk clip when a path begins, unless the boss has died or is moving
        /// underground, in which case the underground clip keeps playing.
        /// </summary>
        public override void OnPathStarted()
        {
            if (died)
            {
                return;
            }
            else if (isUnderground)
            {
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
            // Player input is enabled only after the anticipate clip has finished.
            yield return PlayAnim(ANTICIPATE);
            Game.playerCanUseInput = true;
        }



        #region State Functions
        public override void EnteredState(BossState state)
        {
            base.EnteredState(state);
            // Each state entry clears the petrify effect and the underground flag; clearing the
            // flag ends any dust loop still running.
            GenEffect.IfNotNullKill(ref petrifySection);
            isUnderground = false;
            // Acid clouds are removed only once either side is dead; otherwise they keep moving
            // across state changes.
            if (!monster.IsAlive() || !player.IsAlive())
            {
                MovingHazard.KillList(acidClouds);
            }
            switch (state.name)
            {
                // Most cases move the boss first and start the clip from the arrival callback;
                // clips given GoToIdleState as their end callback send the boss back to state 0.
                case "IDLE":
                    GoToRandomHomePosition(() =>
                    {
                        PlayAnim(IDLE);
                    });
                    break;
                case "DEATH":
                    DeathSequence();
                    break;
                case "ATTACK1":
                    GoToPlayer(() =>
                    {
                        PlayAnim(ATTACK1, GoToIdleState);
                    });
                    break;
                case "ATTACK2":
                    GoToPlayer(() =>
                    {
                        PlayAnim(ATTACK2, GoToIdleState);
                    });
                    break;
                case "ACID_BREATH":
                    GoToRandomHomePosition(() =>
                    {
                        PlayAnim(ACID_BREATH, GoToIdleState);
                    });
                    break;
                // The bite burrows from where the boss stands, while the knockup case below first
                // moves to a home position and then burrows.
                case "UN_BURROW_ATTACK_3":
                    StartCoroutine(BurrowBiteCR());
                    break;
                case "UN_BURROW_ATTACK_4":
                    GoToRandomHomePosition(() =>
                    {
                        StartCoroutine(BurrowKnockupCR());
                    });
                    break;
                case "TAIL_SWIPE":
                    GoToRandomHomePosition(() =>
                    {
                        PlayAnim(TAIL_SWIPE, GoToIdleState);
                    });
                    break;
                // After the anticipate clip the boss flashes, plays the block-success sound and
                // gains the SnakeSkin status, then returns to idle.
                case "SNAKE_SKIN":
                    GoToRandomHomePosition(() =>
                    {
                        PlayAnim(ANTICIPATE, () =>
                        {
                            monster.tinySprite.Highlight(data.snakeSkinHighlight);
                            Audio.PlaySound(SoundFXType.BattlePlayerBlockSuccessful);
                            monster.AddStatusEffect(new StatusEffect(StatusEffectType.SnakeSkin, this, monster.level, false));
                            GoToIdleState();
                        });
                    });
                    break;
                case "STUNNED":
                    StunBoss(STUNNED);
                    break;
            }
        }
        #endregion


        #region Tick Functions
        public override void Tick(float dt)
        {
            base.Tick(dt);
            // This update does not depend on the current state, so clouds keep moving while the
            // boss attacks or is stunned.
            MovingHazard.TickList(acidClouds, dt, monster);
        }
        #endregion


        #region Private Functions
        private void GoToIdleState()
        {
            SetStateToSpecific(IDLE_ID);
        }

        private void PlayIdleAnim()
        {
            PlayAnim(IdleAnim);
        }

        private void DeathSequence()
        {
            stateChangingActive = false;
            StartCoroutine(DeathSequenceCR());
        }

        private void OnPlayerBlocked()
        {
            // Unblockable states ignore a block; with no current state the block still stuns the
            // boss.
            if (currentState != null && !currentState.canBeBlocked) return;
            CameraController.TinyScreenShake();
            SetStateToSpecific(STUNNED_ID);
        }
        #endregion


        #region IEnumerators

        /// <summary>
        /// The bite and knockup coroutines differ only in the clip played after surfacing beside
        /// the player.
        /// </summary>
        IEnumerator BurrowBiteCR()
        {
            yield return BurrowStartCR();
            yield return PlayAnim(UN_BURROW_ATTACK_3);
            yield return BurrowEndCR();
        }

        IEnumerator BurrowKnockupCR()
        {
            yield return BurrowStartCR();
            yield return PlayAnim(UN_BURROW_ATTACK_4);
            yield return BurrowEndCR();
        }

        /// <summary>
        /// The burrow-down clip is awaited, then the underground clip starts without waiting while
        /// the boss travels to the player; clearing the flag afterwards ends this DustEmitCR on its
        /// next frame.
        /// </summary>
        IEnumerator BurrowStartCR()
        {
            yield return PlayAnim(BURROW_DOWN);
            isUnderground = true;
            StartCoroutine(DustEmitCR());
            PlayAnim(UNDERGROUND);
            yield return GoToPlayerPosCR();
            isUnderground = false;
        }

        /// <summary>
        /// Sets the flag again so a new dust loop runs while the boss travels underground to a home
        /// position, then it resurfaces and hands back to idle.
        /// </summary>
        IEnumerator BurrowEndCR()
        {
            isUnderground = true;
            StartCoroutine(DustEmitCR());
            PlayAnim(UNDERGROUND);
            yield return GoToRandomHomePositionCR();
            isUnderground = false;
            yield return PlayAnim(UN_BURROW_TO_IDLE);
            GoToIdleState();
        }


        /// <summary>
        /// Input is locked and every other living monster is killed before the death clip plays,
        /// and input is restored only after the sprite has faded and been cleared.
        /// </summary>
        IEnumerator DeathSequenceCR()
        {
            player.CleanupSuperAbility();
            player.PlayAnimForTime(Game.def.bossKillPlayerCheerTime, "cheer");
            Game.playerCanUseInput = false;
            ActorFactory.KillAllActiveMonsters((Monster otherMonster) => otherMonster.IsAlive() && otherMonster.instanceId != monster.instanceId);
            player.CleanupSuperAbility();
            yield return PlayAnim(DEATH);
            monster.PlayPaletteAnim(Def.animPaletteDefs.redYellowAnim, -1);
            // Waits 0.2 and then 0.4 of unpaused time around the explosions, which StartCR runs
            // alongside the rest of this sequence.
            yield return new WaitUntil(0.2f, Game.NotPaused);
            StartCR(Game.SpawnGeneffectsInRadiusCR(GenEffectType.PerkExplosion, monster.BodyPos, 3.2f, 4f, 0.2f, 0.2f, MediumScreenShake));
            yield return new WaitUntil(0.4f, Game.NotPaused);
            yield return monster.spriteRenderer.Fade(1f, 0f, 4f, null, 0f, null);
            monster.tinyAnimator.Stop();
            monster.spriteRenderer.sprite = null;
            playerCanUseInput = true;
            // One more frame passes before the base death handling runs.
            yield return null;
            base.OnDeath(monster);
        }

        IEnumerator DustEmitCR()
        {
            // The timer adds Game.dt every frame, paused or not, but a burst fires only when
            // unpaused. For example, with undergroundEffectTime at 0.6 and 60 frames a second, a
            // burst comes about every 36 frames.
            float curTime = 0f;
            while (isUnderground)
            {
                curTime += Game.dt;
                if (NotPaused() && curTime >= data.undergroundEffectTime)
                {
                    curTime = 0;
                    Vector2 pos = monster.Position;
                    CreateRandomPebble(pos, UnityEngine.Random.Range(1, 2));
                    Game.CreateGenEffect(pos.RandomXYOffset(data.dustSpawnOffset), GenEffectType.BasiliskUnderground);
                    TinyScreenShake();
                }
                yield return null;
            }
        }
        #endregion


        #region General Functions
        public void DoDamage()
        {
            // A block goes to OnPlayerBlocked, which can stun the boss.
            DamagePlayersInRadius(monster.AttackPos, monster.monsterDef.offsets.attackRadius, monster, GetDamageData(false), null, OnPlayerBlocked);
        }

        public void BloodDrainDamage()
        {
            // On a hit the boss flashes and gains BasiliskRegen while the player is stunned and
            // bleeds; a block goes to OnPlayerBlocked instead.
            DamagePlayersInRadius(monster.AttackPos, monster.monsterDef.offsets.attackRadius, monster, GetDamageData(false), () =>
            {
                monster.tinySprite.Highlight(data.onDrainHighlight);
                monster.AddStatusEffect(new StatusEffect(StatusEffectType.BasiliskRegen, this, monster.level, false));
                player.AddStatusEffect(new StatusEffect(StatusEffectType.Stun, this, monster.level, false));
                player.AddStatusEffect(new StatusEffect(StatusEffectType.Bleed, this, monster.level, false));
            }, OnPlayerBlocked);
        }

        public void SpawnAcidCloud()
        {
            Vector2 start = monster.Position.AddOffset(data.acidCloudPos);
            // The destination keeps the start x and lies 2 units below the camera's lower world
            // bound, so the cloud moves straight down and off screen.
            Vector2 dest = start.SetY(CameraController.worldBounds.min.y - 2f);
            acidClouds.Add(new MovingHazard(data.cloudArgs, null, start, dest, new StatusEffect(StatusEffectType.BasiliskAcid, this, monster.level, false)));
        }

        public void TailSwipeProjectile()
        {
            monster.ProjectileShoot();
        }

        public void KnockupDamage()
        {
            // The eruption point takes the boss's x and the player's y.
            Vector3 EruptionDamagePosition = new Vector3(monster.Position.x, player.transform.position.y, 0);
            GroundEruptionPos = EruptionDamagePosition;
            if (PlayerOverlapCircle(EruptionDamagePosition, knockupDamage.maximumRadius))
            {
                // The launch is immediate. The radius hit after knockupDamageWait is checked again
                // at the fixed eruption point, while the hit after twice knockupDamageFallWait
                // strikes the player wherever they are. For example, with waits of 0.3 and 0.5,
                // the hits come at 0.3 and 1.0.
                player.Jump(data.knockupAmount);
                
                DelayedFunction(() =>
                {
                    DamagePlayersInRadius(EruptionDamagePosition, knockupDamage.maximumRadius, monster, knockupDamage);
                }, data.knockupDamageWait);
                DelayedFunction(() =>
                {
                    player.TakeDamage(knockupDamage);
                }, data.knockupDamageFallWait * 2);
                
                
            }
        }
        #endregion
    }
}
