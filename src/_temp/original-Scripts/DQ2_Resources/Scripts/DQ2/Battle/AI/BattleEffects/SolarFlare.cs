/*
 * Holds a target monster in a flare for pauseDuration seconds, setting off small explosions around
 * its hit point every explosionTimer seconds, then deals a single hit and ends. Non-boss targets
 * get knocked back and flagged inSolarFlare. That flag is cleared when the hit lands, when the
 * target is found dead or gone, and again in Cleanup. A palette animation on the monster runs for
 * the same pauseDuration.
 */
using UnityEngine;

namespace CALNEVEL
{
    public class SolarFlare : BattleEffect
    {
        private float _explosionTimer;
        private float _currentDuration;
        private Monster _targetMonster;
        private GenEffect _solarFlareEffect;
        private DamageData _damageData;

        public SolarFlare(Player playerSource, Monster targetMonster, int level, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial, SoundFXType.BattleEffectSolarFlare)
        {
            _targetMonster = targetMonster;
            var effectData = Game.Def.battleEffectDefs.solarFlareData;
            _solarFlareEffect = Game.CreateGenEffect(
                targetMonster.hitEffectTransform.position, GenEffectType.SolarFlare, -1, targetMonster.hitEffectTransform);
            _damageData = GetDamageData(effectData.damageData, effectData.damageBase, effectData.damageGrowth);

            _explosionTimer = effectData.explosionTimer;
            _currentDuration = effectData.pauseDuration;
            // The palette animation uses the same length as the hold, so the colour cycle ends
            // when the hit lands.
            _targetMonster.PlayPaletteAnim(Game.Def.animPaletteDefs.redYellowAnim, _currentDuration);
      
            if (!_targetMonster.IsBoss)
            {
                _targetMonster.inSolarFlare = true;
                _targetMonster.AddDamageForce(effectData.knockback, false);
            }

            Audio.PlaySequence(Game.Def.battleEffectDefs.solarFlareData.soundSequence);
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);

            // A target that dies or is gone ends the effect early with no damage.
            if (_targetMonster == null || !_targetMonster.IsAlive())
            {
                if(_targetMonster != null)
                    _targetMonster.inSolarFlare = false;

                dead = true;
                return;
            }

            _explosionTimer -= dt;

            if(_explosionTimer <= 0)
            {
                // Each explosion lands at a random point within one unit of the hit point.
                var noise = Random.insideUnitCircle;

                var explosionPosition = _targetMonster.hitEffectTransform.position.AddOffset(noise);
                Game.CreateGenEffect(explosionPosition, GenEffectType.PerkExplosion);

                // Restarts the interval. With explosionTimer 0.25 and pauseDuration 1, about four
                // explosions go off before the hit.
                _explosionTimer = Game.Def.battleEffectDefs.solarFlareData.explosionTimer;
            }

            // The explosion check runs first, so an explosion due on the final frame still appears
            // before the damage.
            _currentDuration -= dt;
            if (_currentDuration > 0)
                return;

            if (_targetMonster != null)
            {
                _targetMonster.TakeDamage(_damageData);
                _targetMonster.inSolarFlare = false;
            }

            dead = true;
        }

        public override void Cleanup()
        {
            base.Cleanup();

            if (_solarFlareEffect != null)
            {
                _solarFlareEffect.Kill();
                _solarFlareEffect = null;
            }
            
            if(_targetMonster != null)
            {
                _targetMonster.inSolarFlare = false;
            }

            _targetMonster = null;
        }
    }
}
