/*
 * Erupts a lava geyser with two flame flares on each side and ends when the geyser visual
 * finishes. It deals one level-scaled radius hit 0.2 seconds after creation. Tick counts that
 * delay down, and Cleanup kills the geyser and all four flares.
 */
#pragma warning disable 0649
#pragma warning disable 0168

using UnityEngine;

using System;

using Random = CALNEVEL.Utils.Random;

namespace CALNEVEL
{
    public class LavaGeyser : BattleEffect
    {
        public LavaGeyser ( Player playerSource, int level, Vector3 position, bool fromWeaponSpecial ) : base( playerSource, level, fromWeaponSpecial )
        {
            this.position = position;

            lavaGeyser = Game.CreateGenEffect( position, GenEffectType.LavaGeyser );

            const float offset = 0.3f;
            // On each side, the flares sit 0.3 units above and below the geyser.
            flamesLeft = new GenEffect[ 2 ]
            {
                Game.CreateGenEffect( position.ModY( offset ), GenEffectType.FlameGroundFlareLeft ),
                Game.CreateGenEffect( position.ModY( -offset ), GenEffectType.FlameGroundFlareLeft ),
            };

            flamesRight = new GenEffect[ 2 ]
            {
                Game.CreateGenEffect( position.ModY( offset ), GenEffectType.FlameGroundFlareRight ),
                Game.CreateGenEffect( position.ModY( -offset ), GenEffectType.FlameGroundFlareRight ),
            };

            lavaGeyser.finishedCallback = EffectFinished;

            Audio.PlaySequence( Game.Def.battleEffectDefs.lavaGeyserData.soundSequence );
        }

        /// <summary>
        /// A positive value means the hit is still pending. Once the value crosses zero, the guard
        /// never passes again, so the hit happens exactly once.
        /// </summary>
        float _damageTimer = 0.2f;

        public override void Tick ( float dt )
        {
            base.Tick( dt );

            if ( _damageTimer > 0 )
            {
                _damageTimer -= dt;

                if ( _damageTimer <= 0 )
                {
                    // Deal the damage.
				    LavaGeyserData data = Game.Def.battleEffectDefs.lavaGeyserData;
				    DamageData lavaGeyserDamage = GetDamageData(data.damageData, data.damageBase, data.damageGrowth);
				    // At level 5 with a radiusGrowth of 0.2, both radii widen by 0.8.
				    float radiusOffset = ( level - 1 ) * data.radiusGrowth;
				    lavaGeyserDamage.minimumRadius += radiusOffset;
				    lavaGeyserDamage.maximumRadius += radiusOffset;
                    // The hit also brings a medium screen shake and pebbles thrown from the geyser
                    // position.
                    Game.DamageMonstersInRadius( position, lavaGeyserDamage );

                    CameraController.MediumScreenShake();

                    Game.CreateRandomPebble( position, 6 );
                }
            }
        }

        void EffectFinished ()
        {
            // Lifetime follows the geyser animation rather than the damage timer.
            dead = true;
        }

        public override void Cleanup ()
        {
            GenEffect.IfNotNullKill( lavaGeyser );
            GenEffect.IfNotNullKill( flamesLeft );
            GenEffect.IfNotNullKill( flamesRight );
        }

        public Vector3 position;

        public GenEffect lavaGeyser;
        public GenEffect[] flamesLeft;
        public GenEffect[] flamesRight;
    }
}
