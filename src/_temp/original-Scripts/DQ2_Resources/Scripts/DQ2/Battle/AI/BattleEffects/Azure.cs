/*
 * Summons a pooled dragon prefab that rides along with the player for azureData.duration seconds
 * and hits each on-screen monster once as it passes. At creation, every monster on screen then
 * receives a Frost status effect. Each Tick moves the dragon from startOffset toward endOffset in
 * proportion to elapsed time, with x pinned to the road's centre lane. Each Tick also damages
 * monsters the dragon has reached. When the duration runs out the effect sets dead, and Cleanup
 * returns the dragon to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CALNEVEL
{
    public class Azure : BattleEffect
    {
        private const string PREFAB_NAME = "Azure";

        private float _currentTime;
        private DamageData _damageData;
        private AzureData _azureData;
        /// <summary>
        /// Keyed by monster instanceId, so each monster is damaged at most once per cast even
        /// though it stays on screen across many ticks.
        /// </summary>
        private Dictionary<int, Monster> _damagedMonsters;

        private GameObject _azureDragon;

        public Azure(Player playerSource, int level, bool fromWeaponSpecial) : base(playerSource, level, fromWeaponSpecial, SoundFXType.BattleEffectAzure)
        {
            _azureData = Game.Def.battleEffectDefs.azureData;

            _azureDragon = ObjectPooling.Spawn(_azureData.azurePrefab, PREFAB_NAME, Vector3.zero, Quaternion.identity, null);
            _damagedMonsters = new Dictionary<int, Monster>();
            _damageData = GetDamageData(_azureData.damageData, _azureData.damageBase, _azureData.damageGrowth);

            var onScreenMonsters = ActorFactory.currentOnScreenMonsters;
            for (int i = 0; i < onScreenMonsters.Count; i++)
            {
                var monster = onScreenMonsters[i];
                var statusEffect = new StatusEffect(StatusEffectType.Frost, playerSource, level);
                monster.AddStatusEffect(statusEffect);
            }

            Audio.PlaySequence(Game.Def.battleEffectDefs.azureData.soundSequence);
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);

            // The duration check runs before any movement, so the last frame only marks the effect
            // dead.
            _currentTime += dt;

            if(_currentTime >= _azureData.duration)
            {
                dead = true;
                return;
            }

            var distOnSection = 0f;
            Vector3 posOnRoad;
            var section = playerSource.onSection;

            // Only posOnRoad is used: its x gives the centre lane position on the player's current
            // section.
            Map.PlayerPathPosition(section, LanePosition.CenterLane, LanePosition.CenterLane, playerSource.distanceOnSection, out distOnSection, out posOnRoad);

            // Fraction of the effect that has elapsed. With a duration of 2 and 0.5 seconds
            // elapsed, r is 0.25, so the offset is a quarter of the way from startOffset to
            // endOffset.
            var r = _currentTime / _azureData.duration;
            var offset = Vector3.Lerp(_azureData.startOffset, _azureData.endOffset, r);

            var newPos = playerSource.transform.position.AddOffset(offset);
            // Pinning x to the centre lane keeps the dragon in the middle of the road whatever
            // lane the player is in.
            newPos.x = posOnRoad.x; 
            _azureDragon.transform.position = newPos;

            var onScreenMonsters = ActorFactory.currentOnScreenMonsters;
            for (int i = 0; i < onScreenMonsters.Count; i++)
            {
                var monster = onScreenMonsters[i];

                if (_damagedMonsters.ContainsKey(monster.instanceId))
                    continue;

                // A monster is hit once its y is at or below the dragon's y plus
                // damagePositionOffset. With the dragon at y 5 and an offset of 1, monsters at y 6
                // or lower are hit.
                if(monster.transform.position.y <= _azureDragon.transform.position.y + _azureData.damagePositionOffset)
                {
                    _damagedMonsters.Add(monster.instanceId, monster);
                    monster.TakeDamage(_damageData);

                    Game.CreateGenEffect(monster.hitEffectTransform.position, GenEffectType.AzureIceShatter,-1, monster.hitEffectTransform);
                }
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();

            // The pool name must match the one used when spawning the prefab in the constructor.
            ObjectPooling.Despawn(_azureDragon, PREFAB_NAME);
            _azureDragon = null;
        }
    }
}
