/*
 * Spawns an ice nova whose size depends on level, shows three staggered shard effects, then
 * damages and slows monsters in radius. The top shard appears at once, the left one after 0.1 s
 * and the right one after 0.2 s. Damage lands at 0.3 s, which is also when the effect marks itself
 * dead.
 */
#pragma warning disable 0649
#pragma warning disable 0168

using UnityEngine;

using System;

using Random = CALNEVEL.Utils.Random;

namespace CALNEVEL
{
    public class Ice : BattleEffect
    {
        public Ice ( Player playerSource, int level, Vector3 position, bool fromWeaponSpecial ) : base( playerSource, level, fromWeaponSpecial, SoundFXType.BattleEffectIce )
        {
			var iceData = Game.Def.battleEffectDefs.iceData;

            var sideShardXOffset = 0f;
            var yOffset = -1f;
            var damageRadius = 0.5f;

            var type = GenEffectType.None;

            // Level picks the tier: 67 and above is large, 34 to 66 is medium, and anything lower
            // is small. For example, level 50 puts the side shards at x ±0.3, y -0.65 from
            // position.
            if ( level >= 67 )
            {
                type = GenEffectType.IceNovaLarge;
                yOffset = -1;
                sideShardXOffset = 0.5f;
                damageRadius = iceData.largeRadius;
            }
            else if ( level >= 34 )
            {
                type = GenEffectType.IceNovaMedium;
                yOffset = -0.75f;
                sideShardXOffset = 0.3f;
                damageRadius = iceData.mediumRadius;
            }
            else
            {
                type = GenEffectType.IceNovaSmall;
                yOffset = -0.5f;
                sideShardXOffset = 0.3f;
                damageRadius = iceData.smallRadius;
            }

            var g0 = Game.CreateGenEffect( position.AddOffset( new Vector2( 0, yOffset ) ), type );
            g0.SetDirection( GenEffectDirection.Top );

            Game.DelayedFunction( () =>
            {
                var g1 = Game.CreateGenEffect( position.AddOffset( new Vector2( -sideShardXOffset, yOffset + 0.1f ) ), type );
                g1.SetDirection( GenEffectDirection.Left );
            }, 0.1f );
            Game.DelayedFunction( () =>
            {
                var g1 = Game.CreateGenEffect( position.AddOffset( new Vector2( sideShardXOffset, yOffset + 0.1f ) ), type );
                g1.SetDirection( GenEffectDirection.Right );
            }, 0.2f );

            Game.DelayedFunction( () =>
            {
				DamageData iceDamage = GetDamageData(iceData.damageData, iceData.damageBase, iceData.damageGrowth);
				// Only the minimum radius is replaced by the tier radius. The maximum radius stays
				// as GetDamageData returns it.
				iceDamage.minimumRadius = damageRadius;

				Game.DamageMonstersInRadius( position, iceDamage, 1f, DamagedMonsterCallback );
                dead = true;

            }, 0.3f );

            Audio.PlaySequence( Game.Def.battleEffectDefs.iceData.soundSequence );
        }

        /// <summary>
        /// Called for each damaged monster. Monsters killed by the hit get neither the ice palette
        /// nor the slow, and the slow uses this effect's level.
        /// </summary>
        void DamagedMonsterCallback ( Monster monster )
        {
            if ( ! monster.IsAlive() ) return;

            // Play effect.
			monster.PlayPaletteAnim( Game.Def.animPaletteDefs.iceAnim );

            // Slow monster.
            var se = new StatusEffect( StatusEffectType.Slow, playerSource, level, false );
            monster.AddStatusEffect( se );
        }
    }
}
