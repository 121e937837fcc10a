/*
 * Places a shadow soldier beside a living target monster and lands one delayed hit on it. The
 * soldier stands on the target's left when the target is left of the camera centre, otherwise on
 * its right. The effect then runs on a single timer. At 0.15 seconds it tries the target's
 * surprise animation, at 1.2 seconds it spawns a flare at the target's body, and at 1.4 seconds it
 * deals the damage and clears the target's inShadowSoldierTarget flag. If the target is missing or
 * dead at creation, no visuals or damage are set up. Tick returns at once, without base.Tick,
 * whenever the target is null or dead.
 */
using UnityEngine;
using CALNEVEL.Utils;

namespace CALNEVEL
{
    public class ShadowSoldier : BattleEffect
    {
        private GenEffect _shadowSoldierEffect;
        private GenEffect _hitEffect;
        private DamageData _damageData;

        private const float _surpriseDelay = 0.15f;
        private const float _damageDelay = 1.4f;
        private const float _soldierWidth = 0.8f;
        private const float _soldierHeightOffset = 0.4f;
        private const float _hitEffectDelay = 1.2f;

        private Monster _target;
        private bool _flipped;
        private Vector3 _targetPos;
        private float _timer;
        private bool _surpriseFired;

        public ShadowSoldier(Player playerSource, int level, Vector3 targetPosition, Monster target, bool fromWeaponSpecial) : 
            base(playerSource, level, fromWeaponSpecial, SoundFXType.BattleEffectShadowSoldier)
        {
            _target = target;

            // The Unity object test also fails for a destroyed monster, not just a null reference.
            if (_target && _target.IsAlive())
            {
                _flipped = false;

                if (target.Position.x - Game.mainCamera.transform.position.x < 0)
                {
                    _flipped = true;
                }

                _target.inShadowSoldierTarget = true;

                // Example: body at x 3 with collider radius 0.5 gives x 3 + (0.5 + 0.8) = 4.3
                // unflipped or 1.7 flipped, and y sits 0.4 below the body.
                _targetPos = new Vector3(target.BodyPos.x + (target.circleCollider.radius + _soldierWidth) * (_flipped ? -1 : 1), target.BodyPos.y - _soldierHeightOffset, 0);
                _shadowSoldierEffect = Game.CreateGenEffect(_targetPos, GenEffectType.ShadowSoldier);
                _shadowSoldierEffect.Sprite_SpriteRenderer.flipX = _flipped;

                var effectData = Game.Def.battleEffectDefs.shadowSoldierData;
                Audio.PlaySequence(Game.def.battleEffectDefs.shadowSoldierData.soundSequence);
                _damageData = GetDamageData(effectData.damageData, effectData.damageBase, effectData.damageGrowth);
            }
            else
            {
                _target = null;
            }
        }

        public override void Tick(float dt)
        {
            if (_target == null || !_target.IsAlive())
            {
                return;
            }

            base.Tick(dt);

            // Once the timer reaches 1.4 this block no longer runs, so the damage is applied only
            // once.
            if (_timer < _damageDelay)
            {
                _timer += dt;

                if (!_surpriseFired && _timer > _surpriseDelay)
                {
                    // The sound plays only if the animation could be played. The flag is set
                    // either way, so there is just one attempt.
                    if (_target.TryPlayAnimations("surprise", "idle"))
                    {
                        Audio.PlaySound(SoundFXType.BattleEnemySurprised);
                    }

                    _surpriseFired = true;
                }

                // The null check limits this to one flare, since the timer stays at or past 1.2
                // for several frames.
                if (_timer >= _hitEffectDelay && _hitEffect == null)
                {
                    _hitEffect = Game.CreateGenEffect(_target.BodyPos, GenEffectType.ExcaliburLightFlare, 1);
                }

                if (_timer >= _damageDelay)
                {
                    _target.TakeDamage(_damageData);
                    _target.inShadowSoldierTarget = false;
                }
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
            if (_shadowSoldierEffect != null)
            {
                _shadowSoldierEffect.Kill();
                _shadowSoldierEffect = null;
            }

            if (_hitEffect != null)
            {
                _hitEffect.Kill();
                _hitEffect = null;
            }
        }
    }
}
