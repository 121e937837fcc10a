/*
 * Deals level-scaled radius damage at a position the moment it is created. It then stays alive
 * only until the explosion visual finishes, when the callback kills the visual and marks the
 * effect dead.
 */
#pragma warning disable 0649
#pragma warning disable 0168

using UnityEngine;

using System;

using Random = CALNEVEL.Utils.Random;

namespace CALNEVEL
{
    public class Explode : BattleEffect
    {
		public Explode( Player playerSource, int level, Vector3 position, bool fromWeaponSpecial ) : base( playerSource, level, fromWeaponSpecial, SoundFXType.BattleEffectExplode )
        {
            ExplosionData data = Game.Def.battleEffectDefs.explosionData;
			DamageData explosionDamage = GetDamageData(data.damageData, data.damageBase, data.damageGrowth);
			// Both radii grow by (level - 1) * radiusGrowth, so level 1 uses the base radii.
			float radiusOffset = ( level - 1 ) * data.radiusGrowth;
			explosionDamage.minimumRadius += radiusOffset;
			explosionDamage.maximumRadius += radiusOffset;
			Game.DamageMonstersInRadius(position, explosionDamage);

            _explodeEffect = Game.CreateGenEffect( position, GenEffectType.PerkExplosion );
            _explodeEffect.finishedCallback = ExplodeFinished;
            Audio.PlaySequence( Game.Def.battleEffectDefs.explosionData.soundSequence );
        }

        void ExplodeFinished ()
        {
            GenEffect.IfNotNullKill( _explodeEffect );
            dead = true;
        }

        GenEffect _explodeEffect;
    }
}
