/*
 * Runs a black hole that hovers four units above the casting player, pulls nearby non-boss
 * monsters into its centre and damages everything in range at a fixed rate. The constructor scales
 * the radii, lifetime and damage by level and spawns the visual. Nothing is pulled, damaged or
 * counted down until that visual starts its idle loop. From then on, each Tick moves the visual
 * after the player, spawns and fades cosmetic pebbles, refreshes the dictionary of captured
 * monsters, lerps them inward, and counts down damage and lifetime. Captured monsters are flagged
 * positionContrained and released when they die, leave range or the hole expires.
 */
#pragma warning disable 0649
#pragma warning disable 0168
using System.Collections.Generic;
	
using UnityEngine;

using System;

using Random = CALNEVEL.Utils.Random;

namespace CALNEVEL
{
    public class BlackHole : BattleEffect
    {
        public BlackHole( Player playerSource, int level, bool fromWeaponSpecial ) :
            base( playerSource, level, fromWeaponSpecial )
        {
            _pebbles = new List<GenEffect>();
            _pebbleTimer = PEBBLE_TIMER;

            // The hole stays inactive until this visual calls OnStartIdle, so pulling, damage and
            // the lifetime countdown begin only once it starts idling.
            _blackHoleEffect = Game.CreateGenEffect( GetBlackHolePosition(), GenEffectType.BlackHole );
            _blackHoleEffect.OnStartIdle = OnLoopEffectStarted;

            _blackHoleData = Game.Def.battleEffectDefs.blackHoleData;

            // Radius growth is linear from level 1: at level 3 with a growth of 0.5, both damage
            // radii widen by 1.
            var sizeOffset = ( level - 1 ) * _blackHoleData.damageRadiusGrowth;
            _damageData = GetDamageData( _blackHoleData.damageData, _blackHoleData.damageBase, _blackHoleData.damageGrowth );
            _damageData.minimumRadius += sizeOffset;
            _damageData.maximumRadius += sizeOffset;

            // Gravitation radius and lifetime follow the same linear rule, so level 1 uses only
            // the base values.
            _gravitationRadius = _blackHoleData.gravitationRadiusBase + ( level - 1 ) * _blackHoleData.gravitationRadiusGrowth;
            _currentDuration = _blackHoleData.durationBase + ( level - 1 ) * _blackHoleData.durationGrowth;

            _damageTimer = _blackHoleData.damageRate;

			if (Game.DebugMode) 
			{
				Game.debugGizmoActions.Add( DrawDebugStuff );
			}  

			Audio.PlaySequence( Game.Def.battleEffectDefs.blackHoleData.soundSequence );
        }

        Vector3 GetBlackHolePosition ()
        {
            return playerSource.transform.position.AddOffset( new Vector2( 0, 4 ) );
        }

        void DrawDebugStuff ()
        {
            if ( ! _active ) return;

            var pos = GetBlackHolePosition();

            Gizmos.color = Color.white;

            Gizmos.DrawWireSphere( pos, _gravitationRadius );
        }

        /// <summary>
        /// The callback is cleared after its first call, so _active is set once and later idle
        /// restarts do nothing.
        /// </summary>
        void OnLoopEffectStarted ()
        {
            _active = true;
            _blackHoleEffect.OnStartIdle = null;
        }

		public override void Tick ( float dt )
		{
			base.Tick ( dt );

            Vector2 targetPos = GetBlackHolePosition();
            Vector2 bhTargetPos = targetPos;
 

			// Horizontal movement is smoothed toward the player and then capped at 2.5 units per
			// second, while the vertical coordinate snaps straight to the target height.
			// LerpUnclamped lets a factor above 1 overshoot. This runs even before the hole is
			// active.
			bhTargetPos.x = Mathf.LerpUnclamped( _blackHoleEffect.transform.position.x, targetPos.x, Game.Def.xSmoothingMod );
    
			var moveTowards = Vector2.MoveTowards( _blackHoleEffect.transform.position, bhTargetPos, 2.5f * dt );

            _blackHoleEffect.transform.position = new Vector2( moveTowards.x, targetPos.y );

            if ( ! _active ) return;

            // No new pebbles appear during the last 0.5 seconds of lifetime.
            if ( _currentDuration > 0.5f )
            {
                _pebbleTimer -= dt;
                if ( _pebbleTimer <= 0 )
                {
                    // Each pebble starts exactly 2 units from the centre in a random direction,
                    // parented to the hole so it moves with it.
                    var pos = ( UnityEngine.Random.insideUnitCircle ).normalized * 2;

                    var type = Random.Bool() ? GenEffectType.PebbleSlow : GenEffectType.PebbleFast;

                    var peb = Game.CreateGenEffect( pos, type, -1, _blackHoleEffect.transform );
                    peb.currentOffset = pos;

                    _pebbles.Add( peb );

                    _pebbleTimer = PEBBLE_TIMER;
                }
            }

            for ( var i = 0; i < _pebbles.Count; i++ )
            {
                var peb = _pebbles[ i ];

                // The offset shrinks 5% per tick and the alpha follows it, with 2 units giving
                // full opacity. Starting from 2 units, it takes about 72 ticks to fall to 0.05,
                // when the pebble is killed. The i-- after RemoveAt keeps the next pebble from
                // being skipped.
                peb.currentOffset *= 0.95f;

                var mag = peb.currentOffset.magnitude;
                peb.Sprite_SpriteRenderer.color = peb.Sprite_SpriteRenderer.color.SetAlpha( mag / 2f );

                if ( mag <= 0.05f )
                {
                    peb.Kill();

                    _pebbles.RemoveAt( i );
                    i--;
                }
            }

            CameraController.CameraShake( 0.05f, 0.1f );

            // Works on a copy of the captured monsters so entries can be dropped from the
            // dictionary while iterating. This list is the one pulled and, on expiry, released
            // this tick.
            var monstersRemoved = new List<BlackHoleMonsterData>( _affectedMonsters.Values );

            // Get rid of dead monsters in our list of monsters.
            for ( var i = 0; i < monstersRemoved.Count; i++ )
            {
                var data = monstersRemoved[ i ];

                if ( ! data.monster.IsAlive() )
                {
                    data.monster.positionContrained = false;
                    var id = data.monster.gameObject.GetInstanceID();
                    _affectedMonsters.Remove( id );

                    monstersRemoved.RemoveAt( i );
                    i--;
                    continue;
				}
			}

            var monsters = ActorFactory.currentOnScreenMonsters;
            for ( var i = 0; i < monsters.Count; i++ )
            {
                var m = monsters[ i ];

                // Dead monsters, bosses and monsters busy in a special or summon cycle are never
                // captured.
                if ( ! m.IsAlive() || m.inSpecial || m.inSummonCycle || m.IsBoss ) continue;

                var dir = m.ColliderCirclePosition.Vec2() - targetPos;

                var dist = dir.magnitude;

                var id = m.gameObject.GetInstanceID();

                // The range test measures from the collider centre to the player-based target, not
                // to the smoothed visual, against the gravitation radius plus the collider radius.
                if ( dist <= _gravitationRadius + m.circleCollider.radius )
                {
                    // Monster is now under our influence.
                    if ( ! m.positionContrained && ! _affectedMonsters.ContainsKey( id ) )
                    {
                        // startOffset is chosen so the pull below leaves the monster exactly where
                        // it is while its timer is 0. A monster captured here is only added to the
                        // dictionary, not to monstersRemoved, so it starts moving on the next
                        // tick.
                        var data = new BlackHoleMonsterData()
                        {
                            monster = m,
                            startOffset = m.transform.position.Vec2() - targetPos + m.circleCollider.offset,
                        };

                        _affectedMonsters.Add( id, data );

                        m.positionContrained = true;
                    }
                }
                else
                {
                    // Monster has moved out of range.
                    m.positionContrained = false;

                    // Leaving range also removes the monster from this tick's pull list, so it is
                    // not snapped back.
                    if ( _affectedMonsters.ContainsKey( id ) )
                    {
                        var startData = _affectedMonsters[ id ];
                        _affectedMonsters.Remove( id );
                        var index = monstersRemoved.IndexOf( startData );
                        if ( index != -1 ) monstersRemoved.RemoveAt( index );
                    }
                }
            }

            // Lerp all monsters towards black hole position.
            for ( var i = 0; i < monstersRemoved.Count; i++ )
            {
                var data = monstersRemoved[ i ];
                // BlackHoleMonsterData is a class, so the timer updated through the copy is the
                // dictionary's entry. With a knockbackMultiplier of 1, the monster reaches the
                // centre after 1 second, and with 0.5 after 2 seconds. With 0, it is held at its
                // capture offset from the moving target.
                data.timer += dt * data.monster.monsterDef.knockbackMultiplier;
                var lerp = Mathf.Clamp01( data.timer );

                // At lerp 1, the transform ends at targetPos minus the collider offset, so
                // transform plus offset, the collider centre, lands on targetPos.
                var newPos = targetPos;
                newPos -= data.monster.circleCollider.offset;
                newPos += data.startOffset * ( 1f - lerp );

                data.monster.transform.position = newPos;
            }

            // Damage all monsters in the area.
            _damageTimer -= dt;
            // Damage fires every damageRate seconds, and the first hit comes one full interval
            // after activation.
            if ( _damageTimer <= 0 )
            {
                Game.DamageMonstersInRadius( targetPos, _damageData );

                _damageTimer = _blackHoleData.damageRate;
            }

            _currentDuration -= dt;
            // On expiry, the monsters still in this tick's list get their movement back and the
            // debug gizmo is unregistered.
            if ( _currentDuration <= 0 )
            {
                // Reset monster's movement.
                dead = true;
                _active = false;

                for ( var i = 0; i < monstersRemoved.Count; i++ )
                {
                    var data = monstersRemoved[ i ];
                    data.monster.positionContrained = false;
                }

				if (Game.DebugMode)
				{
					Game.debugGizmoActions.Remove( DrawDebugStuff );
				}
            }
        }

        /// <summary>
        /// Kills the hole visual and any pebbles still alive, then empties the pebble list.
        /// </summary>
        public override void Cleanup ()
        {
            base.Cleanup();

            GenEffect.IfNotNullKill( _blackHoleEffect );

            for ( var i = 0; i < _pebbles.Count; i++ )
            {
                GenEffect.IfNotNullKill( _pebbles[ i ] );
            }
            _pebbles.Clear();
        }

        GenEffect _blackHoleEffect;

        DamageData _damageData;

        /// <summary>
        /// Keyed by the monster GameObject's instance ID, so each monster is tracked once.
        /// </summary>
        Dictionary<int, BlackHoleMonsterData> _affectedMonsters = new Dictionary<int, BlackHoleMonsterData>();
        BlackHoleData _blackHoleData;

        float _gravitationRadius;
        float _currentDuration;
        float _damageTimer;
        bool _active;

        List<GenEffect> _pebbles;
        /// <summary>
        /// Counts down to the next pebble spawn and is reset to PEBBLE_TIMER each time one appears.
        /// </summary>
        float _pebbleTimer = 0;

        const float PEBBLE_TIMER = 0.2f;

        /// <summary>
        /// Per-monster pull state: the offset at capture and the pull time so far, scaled by the
        /// monster's knockback multiplier.
        /// </summary>
        class BlackHoleMonsterData
        {
            public Monster monster;
            public Vector2 startOffset;
            public float timer;
        }
    }
}
