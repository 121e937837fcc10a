/*
 * Thrusts a sword effect down onto a target position and damages every on-screen monster once when
 * the 0.3 second animation ends. The sword starts _thrustOffset units above the target. It stays
 * there until the last _thrustTime seconds, then falls at 4 / 0.15, about 26.7 units per second.
 * On the Tick that brings the timer to zero or below, it is snapped onto the target, the damage is
 * dealt, and the sprite flashes. Cleanup kills the sword.
 */
using UnityEngine;

using CALNEVEL.Utils;

namespace CALNEVEL
{
    public class Excalibur : BattleEffect
    {
        private GenEffect _excaliburEffect;
        private DamageData _damageData;

        private Vector3 positionOffset;
        private Vector3 _targetPos;

        private float _thrustTime = 0.15f;
        private float _animtimer = 0.3f;
        private float _thrustOffset = 4f;

        public Excalibur(Player playerSource, int level, Vector3 targetPosition, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial, SoundFXType.BattleEffectExcalibur)
        {
            positionOffset = new Vector3(0, _thrustOffset, 0);
            _targetPos = targetPosition;
            _excaliburEffect = Game.CreateGenEffect(targetPosition + positionOffset, GenEffectType.ExcaliburDownThrust);
            var effectDef = Game.Def.battleEffectDefs.excaliburData;
            _damageData = GetDamageData(effectDef.damageData, effectDef.damageBase, effectDef.damageGrowth);
            Audio.PlaySequence(Game.def.battleEffectDefs.excaliburData.soundSequence);
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);

            if (_animtimer > 0f)
            {
                if (_animtimer < _thrustTime)
                {
                    positionOffset += ((Vector3.down * (_thrustOffset / _thrustTime)) * dt);
                    _excaliburEffect.transform.position = _targetPos + positionOffset;
                }
                _animtimer -= dt;
                if (_animtimer <= 0f)
                {
                    // Falling in frame-sized steps can end slightly above or below the target, so
                    // the final position is set exactly.
                    _excaliburEffect.transform.position = _targetPos;
                    for (int i = 0; i < ActorFactory.currentOnScreenMonsters.Count; i++)
                    {
                        ActorFactory.currentOnScreenMonsters[i].TakeDamage(_damageData);
                    }
                    Coroutines.FlashRenderer(_excaliburEffect.Sprite_PaletteRenderer, Color.clear, Color.white, .3f);
                }
            }

        }
        public override void Cleanup()
        {
            base.Cleanup();
            if(_excaliburEffect != null)
            {
                _excaliburEffect.Kill();
                _excaliburEffect = null;
            }
        }
    }
}
