/*
 * Opens a door effect above the player; when its opening animation reaches idle, it instantly
 * kills up to five random living basic-rarity monsters and draws an orb from each into the door.
 * The constructor places the door and three poison bursts parented to it. It also hooks
 * OnDoorFullyOpened to the door's OnStartIdle. Each Tick keeps the door six units above the player
 * on the road's centre lane. Once the door has opened, each Tick shrinks every orb's offset toward
 * the door and swaps arrived orbs for trail effects. The effect goes dead when no orbs remain, and
 * Cleanup kills the door.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    public class NightmaresEmbrace : BattleEffect
    {
        private const int NUM_MONSTERS = 5;

        private GenEffect _door;
        private List<GenEffect> _orbs;

        private bool _doorOpened;

        public NightmaresEmbrace(Player playerSource, int level, bool fromWeaponSpecial) : base(playerSource, level,
            fromWeaponSpecial, SoundFXType.BattleEffectNightmareEmbrace)
        {
            _orbs = new List<GenEffect>();

            _door = Game.CreateGenEffect(
                GetDoorPosition(),
                GenEffectType.NightmaresEmbrace);
            // The kills happen from this callback rather than from Tick, so they wait for the door
            // animation to finish opening.
            _door.OnStartIdle = OnDoorFullyOpened;

            for (int i = 0; i < 3; i++)
            {
                var poisonExplosion = Game.CreateGenEffect(
                    _door.transform.position,
                    GenEffectType.PoisonBombExplosion,
                    -1,
                    _door.transform);
                // Each burst gets a random offset within one unit of the door and follows it
                // because it is parented to the door.
                poisonExplosion.currentOffset = UnityEngine.Random.insideUnitCircle;
            }

            Audio.PlaySequence(Game.def.battleEffectDefs.nightmaresEmbraceData.soundSequence);
        }

        private void OnDoorFullyOpened()
        {
            var _monstersList = new List<Monster>();
            // Only living monsters of Basic rarity can be chosen; rarer monsters are never killed
            // by this effect.
            ActorFactory.TryGetActiveMonsterCollection(ref _monstersList, monster => monster.IsAlive() && monster.monsterDef.rarity == MonsterRarity.Basic);

            // Capped by the number of eligible monsters: with 3 eligible, all 3 are killed; with
            // none, no orbs are made and the next Tick after opening marks the effect dead.
            for (int i = 0, numToTarget = Mathf.Min(NUM_MONSTERS, _monstersList.Count); i < numToTarget; i ++)
            {
                var rando = UnityEngine.Random.Range(0, _monstersList.Count);
                var monster = _monstersList[rando];
                // Removing the chosen monster keeps it from being picked twice.
                _monstersList.RemoveAt(rando);

                monster.InstaKill();

                var orb = Game.CreateGenEffect(
                    monster.transform.position,
                    GenEffectType.NightmaresEmbraceOrb,
                    -1,
                    _door.transform);

                // The orb is parented to the door, so its start point at the monster's hit point
                // is stored as an offset from the door.
                var offset = monster.hitEffectTransform.position - _door.transform.position;
                orb.currentOffset = offset;

                _orbs.Add(orb);
            }
            
            // Unhooked so a later return to idle does not run the kills again.
            _door.OnStartIdle = null;
            _doorOpened = true;
        }

        private Vector3 GetDoorPosition()
        {
            var distOnSection = 0f;
            Vector3 posOnRoad;
            var section = playerSource.onSection;

            Map.PlayerPathPosition(
                section, 
                LanePosition.CenterLane, 
                LanePosition.CenterLane, 
                playerSource.distanceOnSection, 
                out distOnSection, 
                out posOnRoad);

            var offset = playerSource.transform.position;
            offset.x = posOnRoad.x;
            offset.y += 6;
            return offset;
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);

            var doorPos = GetDoorPosition();

            _door.transform.position = doorPos;

            if(!_doorOpened)
                return;

            for (int i = 0; i < _orbs.Count; i++)
            {
                var orb = _orbs[i];
                // Shrinks by 10% per frame, not per second. An offset of length 1 drops under 0.01
                // after 44 frames (0.9^44 ≈ 0.0097).
                orb.currentOffset *= 0.9f;

                if (orb.currentOffset.magnitude <= 0.01f)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        var trail = Game.CreateGenEffect(
                            _door.transform.position,
                            GenEffectType.NightmaresEmbraceOrbTrail,
                            -1,
                            _door.transform);

                        trail.currentOffset = UnityEngine.Random.insideUnitCircle * 0.5f;
                    }
                    

                    orb.Kill();
                    _orbs.RemoveAt(i);
                    // Steps back after removal so the orb that moved into this index is not
                    // skipped.
                    i--;
                }
            }

            if (_orbs.Count == 0)
            {
                dead = true;
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();

            _door.Kill();
            _door = null;
        }
    }
}
