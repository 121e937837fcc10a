/*
 * Spawns one wave of monsters from a list of def ids. Spawn starts a single coroutine that creates
 * each monster at the same position with spawnDelay between them and subscribes to its death.
 * OnMonsterDeath counts down and sets killedAll at zero. Init resets the runtime fields before a
 * wave is reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL {

    [Serializable]
    public class MonsterSpawnWave {
        public List<int> monsterSpawnIds;
        public float spawnDelay;

        [NonSerialized]
        private bool spawnedIn;

        [NonSerialized]
        public List<Monster> spawnedInMonsters = new List<Monster>();

        [NonSerialized]
        public bool killedAll;

        [NonSerialized]
        public int spawnedInCount;

        [NonSerialized]
        public int monsterCountLeft;

        [NonSerialized]
        private Coroutine currentSpawnRoutine;

        public void Init() {
            currentSpawnRoutine = null;
            spawnedIn = false;
            killedAll = false;
            spawnedInMonsters.Clear();
        }

        public void Spawn(int monsterLevel, Vector2 worldPos) {
            // Guards against a second concurrent spawn and against an empty list.
            if (currentSpawnRoutine == null && monsterSpawnIds.Count > 0) {
                currentSpawnRoutine = Game.StartCR(SpawnCR(monsterLevel, worldPos));
            }
        }

        IEnumerator SpawnCR(int monsterLevel, Vector2 worldPos) {
            // Set to the full list length up front, so killedAll needs every planned monster dead,
            // including ones not yet spawned.
            monsterCountLeft = monsterSpawnIds.Count;

            for (int i = 0; i < monsterSpawnIds.Count; i++) {
                MonsterDef monsterDef = Game.Def.MonsterDefs.GetDefOfId(monsterSpawnIds[i]);
                Monster monster = ActorFactory.CreateMonster(monsterDef, monsterLevel, Game.player.currentArea.id, worldPos);
                monster.OnDeath += OnMonsterDeath;
                spawnedInMonsters.Add(monster);
                spawnedInCount++;
                // The delay also follows the last monster, before spawnedIn is set.
                yield return new WaitUntil(spawnDelay, Game.NotPaused);
            }

            spawnedIn = true;
            currentSpawnRoutine = null;
        }

        /// <summary>
        /// Stops any spawning still in progress, then kills each monster already spawned.
        /// </summary>
        public void InstaKill() {
            if (currentSpawnRoutine != null) {
                Game.StopCR(currentSpawnRoutine);
            }

            spawnedInMonsters.RunFuncOnAll(monster => monster.InstaKill());
        }

        public void OnMonsterDeath(Monster monster) {
            monsterCountLeft--;
            spawnedInMonsters.Remove(monster);
            if (monsterCountLeft == 0) {
                killedAll = true;
            }
        }
    }
}
