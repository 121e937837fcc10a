/*
 * Drives a ghoul companion that alternates between idle pauses and smoothly damped walks to random
 * offsets around the player. While walking or idling it picks clips by its vertical direction and
 * the player's run state, and it attacks monsters in range on a cooldown. The constructor spawns
 * the effect with a random palette, scales the damage to the player's level once, and subscribes
 * to death and revive. Tick runs each frame and moves through movement, the attack check,
 * animation, positioning and leg turnover, in that order. The attack coroutine switches state to
 * ATTACKING until the attack clip ends, then back to WANDERING.
 */
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
    public class Ghoul
    {
        public Player player;
        public GenEffect effect;
        public GhoulArgs currentArgs;
        public Coroutine currentAttackCR;

        public float currentAttackTime;
        public float currentWanderTime;
        /// <summary>
        /// Starts at 0, so the first leg begins at once. While it is positive the ghoul holds its
        /// offset and the leg timer does not advance.
        /// </summary>
        public float currentIdleTime;
        public float movementT;
        public Vector2 currentGoToOffset;
        public Vector2 currentOffset;
        /// <summary>
        /// The offset saved on the last walking frame. Comparing against it gives movingUpwards.
        /// </summary>
        public Vector2 lastOffset;
        /// <summary>
        /// SmoothDamp's velocity state. It has to persist between frames for the damping to stay
        /// continuous.
        /// </summary>
        public Vector2 currentVelocity;
        /// <summary>
        /// Computed once in the constructor from the player's level at spawn.
        /// </summary>
        public DamageData finalDamage;

        public bool movingToPosition;
        public bool playerMoving;
        public bool movingUpwards;
        /// <summary>
        /// This class itself assigns only WANDERING and ATTACKING.
        /// </summary>
        public State state;

        public const int APPEAR = 0;
        public const int ATTACK = 1;
        public const int DISAPPEAR = 2;
        public const int IDLE = 3;
        public const int WALK = 4;
        public const int FWD_WALK = 5;
        public const int FWD_IDLE = 6;
        public const int FWD_ATTACK = 7;

        public enum State
        {
            IDLE,
            WANDERING,
            ATTACKING,
            DISAPEARING,
        }

        public Ghoul(Player player, GhoulArgs args, int level)
        {
            this.player = player;
            currentArgs = args;
            currentAttackTime = args.attackTime;
            
            state = State.WANDERING;

            Vector2 offsetPos = player.transform.position.AddOffset(currentArgs.wanderOffset);
            // Random.Range with ints excludes the maximum, so the +1 makes paletteVariationMax
            // reachable. The defaults give palettes 1 through 9.
            int randomPalette = Random.Range(currentArgs.paletteVariationMin, currentArgs.paletteVariationMax + 1);
            effect = Game.CreateGenEffect(offsetPos, GenEffectType.Ghoul, randomPalette);
            finalDamage = currentArgs.damageData.GetGrowthClone(player.GetLevel());
            player.OnDeath += PlayDeath;
            player.OnRevive += OnPlayerRevive;

            effect.AddRandomClips();
            effect.PlayClipIndex(APPEAR, -1, () => { effect.PlayClipIndex(IDLE); });
            currentGoToOffset = currentArgs.wanderOffset.RandomXYOffset(currentArgs.wanderBox);
            movementT = 0;
            currentWanderTime = Random.Range(currentArgs.wanderTimeMin, currentArgs.wanderTimeMax);
        }

        public void Tick(float dt)
        {
            if (!player.IsAlive() || effect == null)
                return;

            float adjustedDT = dt * currentArgs.moveSpeed;

            // Movement
            Vector2 lastPos = effect.GenEffect_T.position;
            //----// Idling

            currentIdleTime -= dt;
            // Movement and leg progress advance only after the idle pause has run out.
            if (currentIdleTime <= 0)
            {
                movementT += dt * currentArgs.moveSpeed;
                float tCurve = currentArgs.wanderCurve.Evaluate(Mathf.Clamp01(movementT / currentWanderTime));
                // Eases toward the target with wanderSmoothTime, with speed capped at
                // wanderSmoothMaxSpeed. Because the step is dt times moveSpeed, moveSpeed speeds
                // up the damping as well.
                currentOffset = Vector2.SmoothDamp(currentOffset, currentGoToOffset, ref currentVelocity, currentArgs.wanderSmoothTime, currentArgs.wanderSmoothMaxSpeed, adjustedDT);
            }
            
            //-------------------// Attack Logic
            currentAttackTime -= dt;
            // The range check uses lastPos, the effect's position before this frame's
            // repositioning. Requiring WANDERING prevents a second attack from starting mid-swing.
            if (currentAttackTime <= 0 && state == State.WANDERING && ActorFactory.HasMonstersInRadius(lastPos.AddOffset(currentArgs.damageOffset), currentArgs.damageData.maximumRadius))
                Attack();

            // lastOffset changes only while a walk clip plays, so this compares against the last
            // walking frame rather than the previous frame.
            movingUpwards = lastOffset.y < currentOffset.y;
            
            // Animation

            if (state == State.WANDERING || state == State.IDLE)
            {

                // This block is reached only outside ATTACKING, so clip switching never interrupts
                // the attack clip. The ghoul counts as moving while a leg is in progress and no
                // idle pause remains.
                movingToPosition = movementT < currentWanderTime && currentIdleTime <= 0;
                playerMoving = player.InRunAnimation;

                if (movingToPosition || playerMoving)
                {
                    // The player's run animation multiplier scaled by playerRunAnimationMult. For
                    // example, 1.2 × 2 = 2.4.
                    float speed = player.CurrentRunSpeedAnimationMult * currentArgs.playerRunAnimationMult;
                    
                    // Above the cutoff the forward-walk clip is forced even when the ghoul is not
                    // rising.
                    if (speed > currentArgs.playerIsGivinerCutoff && !movingUpwards)
                    {
                        movingUpwards = true;
                    }

                    effect.PlayClipIndex(movingUpwards ? FWD_WALK : WALK);
                    float velocity = currentVelocity.magnitude;
                    // While walking on its own, the ghoul uses its damping velocity for animator
                    // speed if that is faster than the player-derived speed. A velocity of 3
                    // against a speed of 2.4 gives 3; otherwise 2.4 is used.
                    effect.Sprite_TinyAnimator.speed = movingToPosition && velocity > speed ? velocity : speed;
                    lastOffset = currentOffset;
                }
                else if (currentIdleTime > 0 || player.InIdleAnimation)
                {
                    // An idle clip is chosen only while pausing or while the player idles.
                    // Otherwise the current clip keeps playing.
                    effect.PlayClipIndex(movingUpwards ? IDLE : FWD_IDLE);
                }
            }

            // Position
            effect.GenEffect_T.position = player.centerWorldPos.AddOffset(currentOffset);
            
            // Wander Timer Logic
            if (movementT >= currentWanderTime)
            {
                movementT = 0;
                currentIdleTime = Random.Range(currentArgs.idleTimeMin, currentArgs.idleTimeMax);
                currentWanderTime = Random.Range(currentArgs.wanderTimeMin, currentArgs.wanderTimeMax);
                currentGoToOffset = currentArgs.wanderOffset.RandomXYOffset(currentArgs.wanderBox);
                currentGoToOffset = (int)player.currentLane == 0 ? currentGoToOffset.FlipX() : currentGoToOffset;
            }
        }

        public void Attack()
        {
            state = State.ATTACKING;
            currentAttackCR = Game.StartCR(AttackCR());
        }

        IEnumerator AttackCR()
        {
            // Delay Damage.
            Game.DelayedFunction(() => Game.DamageMonstersInRadius(effect.GenEffect_T.position.AddOffset(currentArgs.damageOffset.SetY(!movingUpwards ? currentArgs.damageOffset.y : currentArgs.damageOffset.y)), finalDamage), 0.1f);
            bool done = false;
            // ATTACK is chosen when movingUpwards is set, FWD_ATTACK otherwise. The last argument
            // is true unless the player is in LeftLane.
            effect.PlayClipIndex(movingUpwards ? ATTACK : FWD_ATTACK, -1, () =>
            {
                effect.PlayClipIndex(IDLE);
                done = true;

            }, player.currentLane != LanePosition.LeftLane);

            while (!done)
                yield return null;

            // The cooldown restarts only after the clip ends, and returning to WANDERING
            // re-enables both the attack check and animation switching.
            currentAttackTime = currentArgs.attackTime;
            currentAttackCR = null;

            state = State.WANDERING;
            yield return null;
        }

        public void PlayDeath()
        {
            if (effect != null)
                effect.PlayClipIndex(DISAPPEAR, -1, () => { effect.Sprite_SpriteRenderer.color = Color.clear; });
        }

        void OnPlayerRevive()
        {
            effect.Sprite_SpriteRenderer.color = Color.white;
            effect.PlayClipIndex(APPEAR, -1);
        }

        public void Kill()
        {
            // Unsubscribes the handlers added in the constructor before stopping any swing and
            // removing the effect.
            player.OnDeath -= PlayDeath;
            player.OnRevive -= OnPlayerRevive;

            Game.StopCR(currentAttackCR);
            GenEffect.IfNotNullKill(ref effect);
        }
    }

    /// <summary>
    /// Inspector tuning for Ghoul. Times are in seconds; the palette range is inclusive at both
    /// ends because of the +1 in the constructor.
    /// </summary>
    [System.Serializable]
    public class GhoulArgs
    {
        public AnimationCurve wanderCurve;
        public Vector2 wanderOffset;
        public Vector2 wanderBox;
        public Vector2 damageOffset;
        public float playerIsGivinerCutoff;
        public DamageData damageData;
        public float wanderTimeMin;
        public float wanderTimeMax;
        public float idleTimeMin;
        public float idleTimeMax;
        public float attackTime = 15f;
        public float wanderSmoothTime = 0.5f;
        public float wanderSmoothMaxSpeed = 1f;
        public float playerRunAnimationMult = 2f;
        public float moveSpeed = 1f;
        public int paletteVariationMin = 1;
        public int paletteVariationMax = 9;
    }
}
