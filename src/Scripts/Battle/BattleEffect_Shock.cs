/*
 * Deals level-scaled radius damage at a position on creation and plays the shock palette on every
 * monster hit. It stays alive only until the shock visual finishes, when it kills the visual and
 * marks itself dead.
 */
#pragma warning disable 0649
#pragma warning disable 0168

using UnityEngine;

using System;

using Random = CALNEVEL.Utils.Random;

namespace CALNEVEL
{
    public class Shock : BattleEffect
    {
		public Shock( Player playerSource, int level, Vector3 position, bool fromWeaponSpecial ) : base( playerSource, level, fromWeaponSpecial, SoundFXType.BattleEffectShock )
        {
            ShockData data = Game.Def.battleEffectDefs.shockData;
			DamageData shockDamage = GetDamageData(data.damageData, data.damageBase, data.damageGrowth);
			// Both radii widen by (level - 1) * radiusGrowth: at level 2 with a growth of 0.5, by
			// 0.5.
			float radiusOffset = ( level - 1 ) * data.radiusGrowth;
			shockDamage.minimumRadius += radiusOffset;
			shockDamage.maximumRadius += radiusOffset;
			Game.DamageMonstersInRadius(position, shockDamage, 1f, monster => {
				monster.PlayPaletteAnim( Game.Def.animPaletteDefs.shockAnim );
			});

            _shockEffect = Game.CreateGenEffect( position, GenEffectType.Shock );
            _shockEffect.finishedCallback = ShockFinished;
            Audio.PlaySequence( Game.Def.battleEffectDefs.shockData.soundSequence );
        }

        void ShockFinished ()
        {
            GenEffect.IfNotNullKill( _shockEffect );
            dead = true;
        }

        GenEffect _shockEffect;
    }
}
