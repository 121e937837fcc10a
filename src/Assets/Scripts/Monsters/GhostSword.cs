/*
 * Keeps a sword effect floating around the player, swinging at monsters whenever its cooldown has
 * run out and a monster is within reach. The constructor spawns the effect, subscribes to the
 * player's death and revive events, and seeds the first wander target and timers. Tick must be
 * called each frame: it counts down the attack and laugh timers and eases the offset toward the
 * target, picking a new target when the wander time has elapsed. Attack starts a coroutine that
 * holds `attacking` true until the attack clip ends, and Kill undoes the subscriptions, stops that
 * coroutine and removes the effect.
 */
using System.Collections;
using UnityEngine;

namespace CALNEVEL
{
    public class GhostSword
    {
        public Player player;
        /// <summary>
        /// Tick returns early while this is null.
        /// </summary>
        public GenEffect effect;
        public GhostSwordArgs currentArgs;
        public Coroutine currentAttackCR;

        /// <summary>
        /// Seconds left before an attack may start. It keeps counting below zero while no monster
        /// is in range, and is reset only when the attack coroutine finishes.
        /// </summary>
        public float currentAttackTime;
        public float currentLaughTime;
        public float currentWanderTime;
        /// <summary>
        /// Progress through the current wander leg, grown by dt times moveSpeed. The leg ends when
        /// it reaches currentWanderTime.
        /// </summary>
        public float movementT;
        public Vector2 currentGoToOffset;
        /// <summary>
        /// Offsets are relative to the player's position, so the sword travels with the player
        /// while drifting inside the wander box.
        /// </summary>
        public Vector2 currentOffset;

        /// <summary>
        /// True from Attack until the attack clip's callback fires. While set it blocks both new
        /// attacks and the laugh clip.
        /// </summary>
        public bool attacking;

        public const int ANIM_APPEAR_INDEX = 0;
        public const int ANIM_ATTACK_INDEX = 1;
        public const int ANIM_DISAPPEAR_INDEX = 2;
        public const int ANIM_IDLE_INDEX = 3;
        public const int ANIM_IDLE_SPECIAL_INDEX = 4;

        public GhostSword(Player player, GhostSwordArgs args)
        {
            this.player = player;
            currentArgs = args;
            currentAttackTime = args.attackTime;
            attacking = false;

            // Spawns at the player plus wanderOffset, which is the centre the random targets are
            // drawn around.
            Vector2 offsetPos = player.transform.position.AddOffset(currentArgs.wanderOffset);
            effect = Game.CreateGenEffect(offsetPos, GenEffectType.GhostSword);
            player.OnDeath += PlayDeath;
            player.OnRevive += OnPlayerRevive;

            effect.AddRandomClips();
            // The appear clip's end callback chains into the looping idle clip.
            effect.PlayClipIndex(ANIM_APPEAR_INDEX, -1, () => { effect.PlayClipIndex(ANIM_IDLE_INDEX); });
            currentGoToOffset = currentArgs.wanderOffset.RandomXYOffset(currentArgs.wanderBox);
            currentLaughTime = args.laughTime;
            movementT = 0;
            currentWanderTime = Random.Range(currentArgs.wanderTimeMin, currentArgs.wanderTimeMax);
        }

        public void Tick(float dt)
        {
            // While the player is dead no timer counts down, so cooldowns pause until revive.
            if (!player.IsAlive() || effect == null)
                return;

            float adjustedDT = dt * currentArgs.moveSpeed;
            
            // Attack Logic
            currentAttackTime -= dt;
            currentLaughTime -= dt;

            // An attack needs three things: the cooldown spent, no attack running, and a monster
            // within the damage radius of the effect's position plus damageOffset.
            if (currentAttackTime <= 0 && !attacking && ActorFactory.HasMonstersInRadius(effect.GenEffect_T.position.AddOffset(currentArgs.damageOffset), currentArgs.damageData.maximumRadius))
                Attack();

            if (currentLaughTime <= 0 && !attacking)
            {
                // The laugh timer restarts as soon as it fires, and the special idle clip hands
                // back to idle when it ends.
                currentLaughTime = currentArgs.laughTime;
                effect.PlayClipIndex(ANIM_IDLE_SPECIAL_INDEX, -1, () => { effect.PlayClipIndex(ANIM_IDLE_INDEX); });
            }
            
            // Movement
            movementT += dt * currentArgs.moveSpeed;
            // Progress fraction through the leg, shaped by wanderCurve. With moveSpeed 1 and a
            // wander time of 2, one second in gives an input of 0.5.
            float tCurve = currentArgs.wanderCurve.Evaluate(Mathf.Clamp01(movementT / currentWanderTime));
            // The lerp starts from the current offset each frame rather than from a fixed start
            // point, so progress compounds. A constant tCurve of 0.1 closes 10% of the remaining
            // gap every frame, and curve values above 1 overshoot.
            currentOffset = Vector2.LerpUnclamped(currentOffset, currentGoToOffset, tCurve);
            
            effect.GenEffect_T.position = player.transform.position.AddOffset(currentOffset);

            if (movementT >= currentWanderTime)
            {
                movementT = 0;
                currentWanderTime = Random.Range(currentArgs.wanderTimeMin, currentArgs.wanderTimeMax);
                currentGoToOffset = currentArgs.wanderOffset.RandomXYOffset(currentArgs.wanderBox);
                // When the player's lane casts to 0, the new target is passed through FlipX.
                currentGoToOffset = (int)player.currentLane == 0 ? currentGoToOffset.FlipX() : currentGoToOffset;
            }
        }

        public void Attack()
        {
            attacking = true;
            // The coroutine handle is kept so Kill can stop a swing in progress.
            currentAttackCR = Game.StartCR(AttackCR());
        }

        IEnumerator AttackCR()
        {
            // Delay Damage.
            Game.DelayedFunction(() => Game.DamageMonstersInRadius(effect.GenEffect_T.position.AddOffset(currentArgs.damageOffset), currentArgs.damageData), 0.1f);
            bool done = false;
            effect.PlayClipIndex(ANIM_ATTACK_INDEX, -1, () => {
                effect.PlayClipIndex(ANIM_IDLE_INDEX);
                done = true;
            }, player.currentLane != LanePosition.LeftLane);

            while (!done)
                yield return null;

            // The cooldown restarts only after the clip ends, so the gap between swings is at
            // least attackTime plus the clip length.
            currentAttackTime = currentArgs.attackTime;
            currentAttackCR = null;

            attacking = false;
            yield return null;
        }

        public void PlayDeath()
        {
            if (effect != null)
                effect.PlayClipIndex(ANIM_DISAPPEAR_INDEX, -1, () => { effect.Sprite_SpriteRenderer.color = Color.clear; });
        }

        void OnPlayerRevive()
        {
            effect.Sprite_SpriteRenderer.color = Color.white;
            effect.PlayClipIndex(ANIM_APPEAR_INDEX);
        }

        public void Kill()
        {
            // Removes the handlers added in the constructor, so the player's events stop calling
            // into a removed effect.
            player.OnDeath -= PlayDeath;
            player.OnRevive -= OnPlayerRevive;
            
            Game.StopCR(currentAttackCR);
            GenEffect.IfNotNullKill(ref effect);
        }
    }

    /// <summary>
    /// Inspector-editable tuning for GhostSword. The times are in seconds; moveSpeed scales how
    /// fast wander progress accumulates.
    /// </summary>
    [System.Serializable]
    public class GhostSwordArgs
    {
        public AnimationCurve wanderCurve;
        public Vector2 wanderOffset;
        public Vector2 wanderBox;
        public Vector2 damageOffset;
        public DamageData damageData;
        public float wanderTimeMin;
        public float wanderTimeMax;
        public float attackTime = 15f;
        public float moveSpeed = 1f;
        public float laughTime = 8f;
    }
}
