/*
 * Draws a lightning line from a start position to an end position out of fixed-width segment
 * effects. It damages the target monster once the front segment's animation finishes. The
 * constructor places the front piece at the end and steps back toward the start.
 * OnChainLightningFinished then applies level-scaled damage and a shock palette if the target is
 * still alive, and marks the effect dead.
 */
#pragma warning disable 0649
#pragma warning disable 0168

using UnityEngine;

using System;
using System.Linq;

using Random = CALNEVEL.Utils.Random;

namespace CALNEVEL
{
    public class ChainLightning : BattleEffect
    {
        const float CHAIN_LIGHTNING_SPRITE_SIZE = 36;

		public ChainLightning( Player playerSource, int level, Vector3 startPosition, Vector3 endPosition, Monster targetMonster, bool fromWeaponSpecial ) : base( playerSource, level, fromWeaponSpecial )
        {
            _targetMonster = targetMonster;

            // Segment length in world units is the sprite's pixel width divided by pixels per
            // world unit.
            const float perlinWidth = ( float ) CHAIN_LIGHTNING_SPRITE_SIZE / ( float ) GameConstants.PIXELS_PER_WORLD_UNIT;

            const float perlinHalfWidth = perlinWidth * 0.5f;

            var dir = ( endPosition - startPosition ).normalized;
            var step = dir * perlinWidth;
            float dist = Vector3.Distance( endPosition, startPosition );
            // There is at least one segment even for a zero distance. For example, a distance of
            // 2.5 with a 1-unit segment gives ceil(2.5) = 3 pieces: the front and two middle ones.
            int steps = ( int ) Mathf.Max( 1, Mathf.Ceil( dist / perlinWidth ) );

            var currentStepPosition = endPosition;

            _frontLightning = Game.CreateGenEffect( currentStepPosition, GenEffectType.ChainLightningFront );
            _frontLightning.finishedCallback = OnChainLightningFinished;
            _frontLightning.transform.up = dir;

            if ( _targetMonster != null )
            {
                // The hit effect is parented to the monster's hit transform, so it follows the
                // monster.
                Game.CreateGenEffect( currentStepPosition, GenEffectType.ChainLightningHit, -1,  _targetMonster.hitEffectTransform );
            }

            for ( int step_i = 1; step_i < steps; step_i++ )
            {
                currentStepPosition -= step;

                var lightning = Game.CreateGenEffect( currentStepPosition, GenEffectType.ChainLightningMiddle );
                lightning.transform.up = dir;
            }

            Audio.PlaySequence( Game.Def.battleEffectDefs.chainLightningData.soundSequence );
        }

        void OnChainLightningFinished ()
        {
            // Clearing the callback and the reference keeps this from running a second time.
            _frontLightning.finishedCallback = null;
            _frontLightning = null;

		    if ( _targetMonster != null && _targetMonster.IsAlive() )
	        {
                ChainLightningData data = Game.Def.battleEffectDefs.chainLightningData;
				DamageData targetMonsterDamage = GetDamageData(data.damageData, data.damageBase, data.damageGrowth);
			    _targetMonster.TakeDamage( targetMonsterDamage );
			    _targetMonster.PlayPaletteAnim( Game.Def.animPaletteDefs.shockAnim );
            }

            dead = true;
        }

        Monster _targetMonster;

        GenEffect _frontLightning;

        public override void Cleanup()
        {
            base.Cleanup();
        }
    }
}
