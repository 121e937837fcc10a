/*
 * Drops an axe effect onto a target position and, at the end of a 0.3 second animation, damages
 * every on-screen monster once and spawns crack and impact effects under the axe. The axe starts
 * above and to the right of the target. During the final _swingTime seconds it falls at
 * _swingOffset/_swingTime units per second, covering about _swingOffset. The hit fires on the Tick
 * that brings the timer to zero or below. After that, Tick does nothing beyond the base behaviour.
 * Cleanup kills whichever of the three effects were created.
 */
using UnityEngine;
using CALNEVEL.Utils;

namespace CALNEVEL
{
    public class EdgeOfDawn : BattleEffect
    {
        private GenEffect _edgeOfDawnEffect;
        private GenEffect _edgeOfDawnCrack;
        private GenEffect _edgeOfDawnImpact;
        private DamageData _damageData;

        private Vector3 _offset;
        private Vector3 _targetPos;

        private float _swingTime = 0.23f;
        private float _animtimer = 0.3f;
        private float _swingOffset = 4f;

        private float _horizontalOffset = 1f;
        private float _verticalOffset = 2f;
        private Vector3 _impactOffset = new Vector3(-1.06f, -2.28f);
        private Vector3 _crackOffset = new Vector3(-0.86f, -1.85f);

        public EdgeOfDawn(Player playerSource, int level, Vector3 targetPosition, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial, SoundFXType.BattleEffectEdgeOfDawn)
        {
            // With the defaults the start offset is (1, 6, 0): one unit right and the swing
            // distance plus two units above the target.
            _offset = new Vector3(_horizontalOffset, _swingOffset + _verticalOffset, 0);
            _targetPos = targetPosition;
            _edgeOfDawnEffect = Game.CreateGenEffect(_targetPos + _offset, GenEffectType.EdgeOfDawnAxe);
            var effectDef = Game.Def.battleEffectDefs.edgeOfDawnData;
            _damageData = GetDamageData(effectDef.damageData, effectDef.damageBase, effectDef.damageGrowth);
            Audio.PlaySequence(Game.def.battleEffectDefs.edgeOfDawnData.soundSequence);
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);

            if (_animtimer > 0f)
            {
                // The axe holds still for the first 0.07 seconds, then falls at 4 / 0.23, about
                // 17.4 units per second.
                if (_animtimer < _swingTime)
                {
                    //Animate Down during the later half of animation
                    _offset += ((Vector3.down * (_swingOffset / _swingTime)) * dt);
                    _edgeOfDawnEffect.transform.position = _targetPos + _offset;
                }

                _animtimer -= dt;
                if (_animtimer <= 0f)
                {
                    //Once the animation is done
                    _edgeOfDawnCrack = Game.CreateGenEffect(_targetPos + _offset + _crackOffset, GenEffectType.EdgeOfDawnCrack);
                    _edgeOfDawnImpact = Game.CreateGenEffect(_targetPos + _offset + _impactOffset, GenEffectType.EdgeOfDawnImpactBurst);
                    // Every monster on screen at this moment takes the same damage, with no range
                    // check.
                    for (int i = 0; i < ActorFactory.currentOnScreenMonsters.Count; i++)
                    {
                        ActorFactory.currentOnScreenMonsters[i].TakeDamage(_damageData);
                    }

                    // Flash the effect
                    Coroutines.FlashRenderer(_edgeOfDawnEffect.Sprite_PaletteRenderer, Color.clear, Color.white, .3f);
                }
            }

        }
        public override void Cleanup()
        {
            base.Cleanup();

            GenEffect.IfNotNullKill(_edgeOfDawnEffect);
            GenEffect.IfNotNullKill(_edgeOfDawnCrack);
            GenEffect.IfNotNullKill(_edgeOfDawnImpact);
        }
    }
}
