/*
 * Drops a meteor diagonally onto a target. It starts where moving at VELOCITY for TRAVEL_TIME
 * lands exactly on the target, and Tick moves it each frame. Once the travel time has elapsed, it
 * spawns explosion, scorch and dust effects, deals radius damage and marks the effect dead.
 * Cleanup kills the falling meteor visual.
 */
#pragma warning disable 0649
#pragma warning disable 0168

using UnityEngine;

using System;

using Random = CALNEVEL.Utils.Random;

namespace CALNEVEL
{
    public class Meteor : BattleEffect
    {
        const float TRAVEL_TIME = 0.5f;

        static readonly Vector3 VELOCITY = new Vector3(-16, -16, 0);

		public Meteor( Player playerSource, int level, Vector3 targetPosition, bool fromWeaponSpecial ) : base( playerSource, level, fromWeaponSpecial )
        {
            _targetPosition = targetPosition;

            // Start is target - (-16, -16) * 0.5, which is 8 units right of and 8 units above the
            // target.
            Vector3 startPosition = _targetPosition - VELOCITY * TRAVEL_TIME;
            _meteorEffect = Game.CreateGenEffect( startPosition, GenEffectType.MeteorMeteorite );

            Audio.PlaySequence( Game.Def.battleEffectDefs.meteorData.soundSequence );
        }

        Vector3 _targetPosition;
        GenEffect _meteorEffect;

        float _currentTime = 0;

        public override void Tick(float dt)
        {
            Vector3 newPos = _meteorEffect.transform.position;
            newPos += VELOCITY * dt;
            _meteorEffect.transform.position = newPos;

            _currentTime += dt;

            if ( _currentTime >= TRAVEL_TIME )
            {
                Game.CreateGenEffect( _targetPosition, GenEffectType.MeteorExplosion );
                Game.CreateGenEffect( _targetPosition.AddOffset( new Vector2( 0, -0.01f ) ), GenEffectType.MeteorScorch );

                // Spawn Dust.
                const int dustCount = 5;
                for(var i = 0; i < dustCount; i++ )
                {
                    // Dust lands anywhere in a 2 by 2 square centred on the target.
                    float x = UnityEngine.Random.Range( -1f, 1f );
                    float y = UnityEngine.Random.Range( -1f, 1f );
                    Game.CreateGenEffect( _targetPosition.AddOffset( new Vector2( x, y ) ), GenEffectType.MeteorDust );
                }

                // Deal the damage.
			    MeteorData md = Game.Def.battleEffectDefs.meteorData;
				DamageData meteorDamage = GetDamageData(md.damageData, md.damageBase, md.damageGrowth);
			    // The bonus attribute is read from Game.player, not playerSource. Only when it is
			    // positive does it raise the amount by bonus/100 of itself.
			    var meteorDamageBonus = Game.player.GetAttributeValue( Attrib.MeteorDamageMult );
				if (meteorDamageBonus > 0)
				{
					meteorDamage.amount += meteorDamage.amount * (meteorDamageBonus / 100);
				}
                Game.DamageMonstersInRadius( _targetPosition, meteorDamage );

                CameraController.CameraShake( 0.25f, 0.5f );

                dead = true;
            }
        }

        public override void Cleanup ()
        {
            GenEffect.IfNotNullKill( _meteorEffect );
        }
    }
}
