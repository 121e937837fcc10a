/*
 * Bursts a dark bubble at a position. The monsters it hits are chosen when the effect is created,
 * and damage is dealt to that fixed list only when the bubble's animation finishes. Monsters that
 * enter the area in between are not hit.
 */
#pragma warning disable 0649
#pragma warning disable 0168
using System.Collections.Generic;

using UnityEngine;

using System;

using Random = CALNEVEL.Utils.Random;

namespace CALNEVEL
{
    public class Dark : BattleEffect
    {
		public Dark( Player playerSource, int level, Vector3 position, bool fromWeaponSpecial ) : base( playerSource, level, fromWeaponSpecial, SoundFXType.BattleEffectDark )
        {
			// Get monsters in radius.
			var data = Game.Def.battleEffectDefs.darkData;

			// The capture radius grows linearly with level: at level 4 with a growth of 0.25, it
			// is minimumRadius plus 0.75.
			var r0 = data.damageData.minimumRadius + ( this.level - 1 ) * data.radiusGrowth;

			_affectedMonsters = new List<Monster>();

			var monsters = ActorFactory.currentOnScreenMonsters;
			for ( var monster_i = 0; monster_i < monsters.Count; monster_i++ )
			{
				var monster = monsters[ monster_i ];
				if ( monster == null || ! monster.IsAlive() ) continue;

				if ( monster.CollidedWithMonster( position, r0 ) )
				{
					_affectedMonsters.Add( monster );
				}
			}

            Audio.PlaySequence( data.soundSequence );

            _darkEffect = Game.CreateGenEffect( position, GenEffectType.DarkBubble );
            _darkEffect.finishedCallback = DarkFinished;
        }

        void DarkFinished ()
        {
			// Deal the damage.
			var data = Game.Def.battleEffectDefs.darkData;
			// Every captured monster gets the same level-scaled damage directly, along with a hit
			// effect parented to it.
			var damageSource = GetDamageData(data.damageData, data.damageBase, data.damageGrowth);

			for ( var monster_i = 0; monster_i < _affectedMonsters.Count; monster_i++ )
			{
				var m = _affectedMonsters[ monster_i ];

				// Spawn hit effect.
                Game.CreateGenEffect( m.Position, GenEffectType.DarkHitEffect, -1, m.hitEffectTransform );

				m.TakeDamage( damageSource );
			}

            // Emptying the list and killing the bubble finish the effect.
            _affectedMonsters.Clear();

            GenEffect.IfNotNullKill( _darkEffect );
            dead = true;
        }

        GenEffect _darkEffect;

        List<Monster> _affectedMonsters;
    }
}
