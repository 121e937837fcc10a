/*
 * Strikes a position with a lightning bolt made of five loop effects, with a hit effect shown
 * immediately. After 0.15 seconds, a delayed callback damages monsters in a level-scaled radius,
 * plays the shock palette on each, leaves a scorch and shakes the camera. The effect marks itself
 * dead in the constructor.
 */
#pragma warning disable 0649
#pragma warning disable 0168

using UnityEngine;

using System;

using Random = CALNEVEL.Utils.Random;

namespace CALNEVEL
{
    public class LightningBolt : BattleEffect
    {
        public LightningBolt ( Player playerSource, int level, Vector3 position, bool fromWeaponSpecial ) : base( playerSource, level, fromWeaponSpecial )
        {
			LightningBoltData data = Game.Def.battleEffectDefs.lightningBoltData;
			DamageData lightningDamage = GetDamageData(data.damageData, data.damageBase, data.damageGrowth);
            // Set the positions and movements.
            var start = position;
            var bottomOffsetPos = start;
            var offset = new Vector3( 0.875f, 3.59375f, 0 );
            var moveAmount = new Vector3( 0.875f, 3.125f, 0 );

            bottomOffsetPos.x += offset.x;
            bottomOffsetPos.y += offset.y;

            // The bolt climbs diagonally. The first piece is at position + (0.875, 3.59375), and
            // each next one is 0.875 right and 3.125 up, so the fifth sits at + (4.375, 16.09375).
            const int cone_depth = 5;
            for ( int cone_idx = 0; cone_idx < cone_depth; cone_idx++ )
            {
                Game.CreateGenEffect( bottomOffsetPos, GenEffectType.LightningLoop );
                bottomOffsetPos.x += moveAmount.x;
                bottomOffsetPos.y += moveAmount.y;
            }

            Game.CreateGenEffect( position, GenEffectType.LightningHitEffect );
			float radiusOffset = ( this.level - 1 ) * data.radiusGrowth;
			lightningDamage.minimumRadius += radiusOffset;
			lightningDamage.maximumRadius += radiusOffset;
            // The closure captures position and the already scaled lightningDamage.
            Game.DelayedFunction( () =>
            {
				Game.DamageMonstersInRadius(position, lightningDamage, 1f, monster => {
					monster.PlayPaletteAnim( Game.Def.animPaletteDefs.shockAnim );
				});
                Game.CreateGenEffect( position, GenEffectType.LightningScorch );

                CameraController.CameraShake( 0.25f, 0.5f );

            }, 0.15f );

            Audio.PlaySequence( Game.Def.battleEffectDefs.lightningBoltData.soundSequence );

            dead = true;
        }
    }
}
