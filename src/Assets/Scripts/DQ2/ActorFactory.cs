/*
 * Keeps pools and registries of monsters and bosses, and a per-frame cache of the monsters on
 * screen. CreateMonster takes a monster from the monsterStack pool through GetActiveMonster, or
 * builds a new one, and records it in activeMonsters and activeMonsterList. DespawnMonster undoes
 * that and pushes the monster back onto the pool. UpdateActiveMonstersOnScreen rebuilds
 * currentOnScreenMonsters from activeMonsterList, and most queries read only that cache, so they
 * see the state of its last rebuild. Boss handlers are instantiated once per id and reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CALNEVEL
{
    public static class ActorFactory
    {
        /// <summary>
        /// Deactivated monsters waiting for reuse. DespawnMonster pushes onto it and
        /// GetActiveMonster pops from it.
        /// </summary>
        public static Stack<Monster> monsterStack = new Stack<Monster>();
        /// <summary>
        /// Lookup by instance id for GetMonsterByInstanceID. It holds the same monsters as
        /// activeMonsterList.
        /// </summary>
        public static Dictionary<int, Monster> activeMonsters = new Dictionary<int, Monster>();
        /// <summary>
        /// DespawnMonster removes entries by index, so each removal shifts every later monster down
        /// by one place.
        /// </summary>
        public static List<Monster> activeMonsterList = new List<Monster>();
        /// <summary>
        /// One handler per boss id, kept after KilledBoss so the next fight can reuse it.
        /// </summary>
        public static Dictionary<int, BossHandler> loadedBosses = new Dictionary<int, BossHandler>();
        /// <summary>
        /// Alive monsters whose sprite touches the camera bounds. It is only as fresh as the last
        /// UpdateActiveMonstersOnScreen call.
        /// </summary>
        public static List<Monster> currentOnScreenMonsters = new List<Monster>();
        public static List<MonsterSummon> currentMonsterSummonSequences = new List<MonsterSummon>();

        /// <summary>
        /// Instantiates the player prefab and attaches the given visual data before handing the
        /// player back.
        /// </summary>
        public static Player CreatePlayer(PlayerDisplayData visual)
        {
            var player = UnityEngine.Object.Instantiate(Game.Def.playerPrefab);
            player.playerVisual = visual;
            return player;
        }

        /// <summary>
        /// Returns null while debug spawning is disabled during play, so callers must handle a null
        /// result. When useActiveMonsterList is false, or outside play mode, the monster is a fresh
        /// GameObject that goes into neither registry, so the on-screen queries never see it.
        /// </summary>
        public static Monster CreateMonster(MonsterDef monsterDef, int level, int spawnedAreaId, Vector3 worldPos,
            MonsterStateDef alternateStateDef = null, bool useActiveMonsterList = true, bool disableRewards = false, int alternatePalette = -1)
        {
            if (ScreenDebug.disableMonsterSpawning && Game.state == GameState.Playing)
            {
                return null;
            }
            string activeMonsterName = "Monster_" + monsterDef.id;
            Monster spawned = null;
            if (Application.isPlaying && useActiveMonsterList)
            {
                // A pooled or new monster comes back still inactive. SetActive further down turns
                // it on.
                spawned = GetActiveMonster(activeMonsterName);
                activeMonsterList.Add(spawned);
                activeMonsters.Add(spawned.instanceId, spawned);
            }
            else
            {
                var go = new GameObject(activeMonsterName).transform;
                spawned = go.AddComponent<Monster>();
            }
            if (Game.currentStats != null)
            {
                // Loop scaling happens before any rush modifier. For example, level 5 with
                // loopCount 2 and an increment of 3 becomes 11.
                level += (Game.currentStats.loopCount * Game.Def.loopMonsterLevelIncrement);
                if (Game.InRush)
                {
                    // The rush receives the loop-scaled level by ref and may change it in place.
                    Rushes.currentActiveRush.ModifyMonsterLevel(ref level);
                }
                Game.currentStats.sessionStats.monstersSpawned++;
                if (Game.currentStats.areaStats != null)
                {
                    Game.currentStats.areaStats.totalSpawned++;
                }
            }
            // Needed because pooled monsters were deactivated when they were despawned.
            spawned.gameObject.SetActive(true);
            spawned.gameObject.layer = LayerMask.NameToLayer("Monster");
            spawned.transform.position = worldPos;
            spawned.SetMonsterAndLevel(monsterDef, level, spawnedAreaId, alternateStateDef, alternatePalette);
            spawned.disableRewards = disableRewards;
            // Rainbow takes precedence if both debug palette modes are on.
            if (ScreenDebug.rainbowMode)
            {
                spawned.PlayPaletteAnim(Game.Def.animPaletteDefs.rainbowAnim);
            }
            else if (ScreenDebug.matrixMode)
            {
                spawned.PlayPaletteAnim(Game.Def.animPaletteDefs.matrixAnim);
            }
            return spawned;
        }

        /// <summary>
        /// Coroutine that spawns monsterCount monsters one by one. Each appears at the top edge of
        /// the camera bounds, at the horizontal centre shifted by RandomXOffset(3), and a WaitUntil
        /// built from 0.2 and Game.NotPaused is yielded between spawns. A count of zero or less
        /// spawns nothing.
        /// </summary>
        public static IEnumerator CreateMonsters(int monsterId, int monsterCount, int level, int spawnedAreaId)
        {
            for (int i = 0; i < monsterCount; i++)
            {
                var def = Game.Def.MonsterDefs.GetDefOfId(monsterId);
                var midX = CameraController.worldBounds.center.x;
                var spawnPos = new Vector2(midX, CameraController.worldBounds.max.y).RandomXOffset(3);
                CreateMonster(def, level, spawnedAreaId, spawnPos);
                yield return new WaitUntil(0.2f, Game.NotPaused);
            }
        }

        /// <summary>
        /// Reuses a pooled monster under the new name, or builds a new GameObject with a Monster
        /// component. It neither activates nor registers the result; CreateMonster does both.
        /// </summary>
        public static Monster GetActiveMonster(string activeName)
        {
            Monster monsterToReturn = null;
            if (monsterStack.Count > 0)
            {
                monsterToReturn = monsterStack.Pop();
                monsterToReturn.transform.name = activeName;
            }
            else
            {
                var go = new GameObject(activeName).transform;
                monsterToReturn = go.AddComponent<Monster>();
            }
            return monsterToReturn;
        }

        /// <summary>
        /// Returns null when the id is not registered in activeMonsters.
        /// </summary>
        public static Monster GetMonsterByInstanceID(int id)
        {
            Monster monster = null;
            if(activeMonsters.TryGetValue(id, out monster))
            {
                // monster found
            }
            return monster;
        }

        #region Despawn Monster
        /// <summary>
        /// The index must be this monster's current position in activeMonsterList, because RemoveAt
        /// drops whatever sits there. An index out of range throws.
        /// </summary>
        public static void DespawnMonster(Monster monster, int indexInActiveMonsterList)
        {
            if (monster.innocent)
            {
                // Innocent monsters listen for the player's noise event. Removing the handler
                // keeps a pooled monster from reacting to it.
                Game.player.OnNoiseMade -= monster.PlayerMadeNoise;
            }
            monster.Cleanup();
            monster.DestroyHPBar();
            monster.DestroyStatusEffectBar();
            monster.gameObject.SetActive(false);

            // Removal uses the GameObject's instance id.
            activeMonsters.Remove(monster.gameObject.GetInstanceID());
            activeMonsterList.RemoveAt(indexInActiveMonsterList);

            monsterStack.Push(monster);
        }
        #endregion

        /// <summary>
        /// Instantiates the boss prefab when the id is missing or its cached handler reads as null,
        /// which is how Unity reports a destroyed object. Awake is called explicitly on every
        /// fetch, reused handlers included. The handler is then parented without keeping its world
        /// position and placed at the parent's origin.
        /// </summary>
        public static BossHandler GetBossFromDef(int id, BossDef def, Transform parent)
        {
            BossHandler handler = null;
            if(!loadedBosses.TryGetValue(id, out handler) || handler == null)
            {
                handler = UnityEngine.Object.Instantiate(def.bossHandler);
                loadedBosses[id] = handler;
            }
            handler.Awake();
            handler.transform.SetParent(parent, false);
            handler.transform.localPosition = Vector3.zero;
            handler.gameObject.SetActive(true);
            return handler;
        }

        /// <summary>
        /// Only deactivates the handler. It stays in loadedBosses for GetBossFromDef to reuse.
        /// </summary>
        public static void KilledBoss(BossHandler bossHandler)
        {
            bossHandler.gameObject.SetActive(false);
        }

        #region On Screen Monsters
        /// <summary>
        /// Reads activeMonsterList directly rather than the on-screen cache. It tests each
        /// transform position against the camera bounds and does not check whether the monster is
        /// alive. The pairs come back sorted nearest first.
        /// </summary>
        public static List<KeyValuePair<Monster, float>> GetOnScreenMonstersClosestToPlayer(Vector3 playerPosition)
        {
            var worldBounds = CameraController.worldBounds;
            var onScreenMonsters = new List<KeyValuePair<Monster, float>>();
            for (int i = 0; i < activeMonsterList.Count; i++)
            {
                var monster = activeMonsterList[i];
                var monsterPosition = monster.transform.position;
                if (!worldBounds.Contains(monsterPosition))
                {
                    continue;
                }
                float distanceToPlayer = Vector3.Distance(playerPosition, monster.transform.position);
                onScreenMonsters.Add(new KeyValuePair<Monster, float>(monster, distanceToPlayer));
            }
            onScreenMonsters.Sort(SortMonsters);
            return onScreenMonsters;
        }

        /// <summary>
        /// On screen means the sprite bounds intersect the camera bounds and the monster is alive.
        /// Summon cycles are collected from every active monster, whether on screen or not, and a
        /// definition shared by several monsters adds its cycle once per monster.
        /// </summary>
        public static void UpdateActiveMonstersOnScreen()
        {
            currentMonsterSummonSequences.Clear();
            currentOnScreenMonsters.Clear();
            var worldBounds = CameraController.worldBounds;
            for (int i = 0; i < activeMonsterList.Count; i++)
            {
                var monster = activeMonsterList[i];
                var monsterPosition = monster.transform.position;
                if(worldBounds.Intersects(monster.spriteRenderer.bounds) && monster.IsAlive())
                {
                    currentOnScreenMonsters.Add(monster);
                }
                if(monster.inSummonCycle)
                {
                    currentMonsterSummonSequences.Add(monster.monsterDef.summonCycle);
                }
            }
        }

        /// <summary>
        /// Returns null when the cache is empty or no monster matches. Random.Range with int
        /// arguments excludes the upper bound, so every index is valid.
        /// </summary>
        public static Monster RandomActiveMonsterOnScreen(Predicate<Monster> predicate = null)
        {
            Monster random = null;
            if(currentOnScreenMonsters.Count > 0)
            {
                if(predicate == null)
                {
                    random = currentOnScreenMonsters[Random.Range(0, currentOnScreenMonsters.Count)];
                }
                else
                {
                    List<Monster> list = new List<Monster>();
                    for (int i = 0; i < currentOnScreenMonsters.Count; i++)
                    {
                        var monster = currentOnScreenMonsters[i];
                        if(predicate(monster))
                        {
                            list.Add(monster);
                        }
                    }
                    if(list.Count > 0)
                    {
                        random = list[Random.Range(0, list.Count)];
                    }
                }
            }
            return random;
        }

        /// <summary>
        /// Fills the array in cache order and returns true only when every slot was filled. After a
        /// partial fill it returns false, and the slots beyond the matches keep their old contents.
        /// </summary>
        public static bool TryGetActiveMonsterCollection(Monster[] monsterCollection, Predicate<Monster> predicate)
        {
            if(monsterCollection == null || monsterCollection.Length == 0)
            {
                return false;
            }
            bool foundEnough = false;
            for(int monsterCollectionIndex = 0, currentMonsterIndex = 0; currentMonsterIndex < currentOnScreenMonsters.Count && monsterCollectionIndex < monsterCollection.Length; currentMonsterIndex++)
            {
                var monster = currentOnScreenMonsters[currentMonsterIndex];
                if(predicate(monster))
                {
                    monsterCollection[monsterCollectionIndex] = monster;
                    monsterCollectionIndex++;
                    if(monsterCollectionIndex == monsterCollection.Length)
                    {
                        foundEnough = true;
                        break;
                    }
                }
            }
            return foundEnough;
        }

        /// <summary>
        /// Reuses the caller's list after clearing it, or creates one when null. It returns whether
        /// anything matched.
        /// </summary>
        public static bool TryGetActiveMonsterCollection(ref List<Monster> monsterCollection, Predicate<Monster> predicate)
        {
            if(monsterCollection == null)
            {
                monsterCollection = new List<Monster>();
            }
            else
            {
                monsterCollection.Clear();
            }
            for (int currentMonsterIndex = 0; currentMonsterIndex < currentOnScreenMonsters.Count; currentMonsterIndex++)
            {
                var monster = currentOnScreenMonsters[currentMonsterIndex];
                if (predicate(monster))
                {
                    monsterCollection.Add(monster);
                }
            }
            return monsterCollection.Count > 0;
        }

        /// <summary>
        /// Collects the targets first and kills them afterwards, so the loop never walks a
        /// collection that is being changed.
        /// </summary>
        public static void KillAllActiveMonsters(Predicate<Monster> predicate)
        {
            var list = new List<Monster>();
            if(TryGetActiveMonsterCollection(ref list, predicate))
            {
                for (int i = 0; i < list.Count; i++)
                {
                    list[i].InstaKill();
                }
            }
        }

        /// <summary>
        /// Skips dead monsters and tests each collider circle against the query circle through
        /// Game.CircleWithinCircle.
        /// </summary>
        public static List<Monster> GetMonstersInRadius(Vector3 position, float radius)
        {
            //filter the list check the distance to each one
            //then add the monsters in the collection
            List<Monster> list = new List<Monster>();
            for (int i = 0; i < currentOnScreenMonsters.Count; i++)
            {
                var monster = currentOnScreenMonsters[i];
                if(!monster.IsAlive())
                {
                    continue;
                }
                if(Game.CircleWithinCircle(position, monster.ColliderCirclePosition, radius, monster.circleCollider.radius))
                {
                    list.Add(monster);
                }
            }
            return list;
        }

        /// <summary>
        /// Stops at the first alive monster, tested with monster.Position and its collider radius.
        /// </summary>
        public static bool HasMonstersInRadius(Vector3 position, float radius)
        {
            bool hasMonstersInRadius = false;
            for (int i = 0; i < currentOnScreenMonsters.Count; i++)
            {
                var monster = currentOnScreenMonsters[i];
                if (!monster.IsAlive())
                {
                    continue;
                }
                if (Game.CircleWithinCircle(position, monster.Position, radius, monster.circleCollider.radius))
                {
                    hasMonstersInRadius = true;
                    break;
                }
            }
            return hasMonstersInRadius;
        }

        /// <summary>
        /// True as soon as one alive on-screen monster reports that it will do melee damage to the
        /// player.
        /// </summary>
        public static bool HasMonstersThatCanDealDamage()
        {
            bool hasMonstersAbleToDealDamage = false;
            for (int i = 0; i < currentOnScreenMonsters.Count; i++)
            {
                var monster = currentOnScreenMonsters[i];
                if (!monster.IsAlive())
                {
                    continue;
                }
                if(monster.WillDoMeleeDmgToPlayer())
                {
                    hasMonstersAbleToDealDamage = true;
                    break;
                }
            }
            return hasMonstersAbleToDealDamage;
        }
        #endregion

        public static void AddStatusEffectToMonstersInRange(StatusEffect statusEffect, Vector3 centerPos, float radius)
        {
            var monsters = new List<Monster>();
            if(TryGetActiveMonsterCollection(ref monsters, (monster) =>
            {
                // Distance is measured on Vector2 conversions, so any depth difference is ignored.
                // The same statusEffect instance is passed to every matching monster.
                return monster.IsAlive() && Vector2.Distance(centerPos, monster.transform.position) <= radius;
            }))
            {
                for (int i = 0; i < monsters.Count; i++)
                {
                    monsters[i].AddStatusEffect(statusEffect);
                }
            }
        }

        /// <summary>
        /// Orders by ascending distance. Equal distances, or a NaN distance, compare as 0, and
        /// List.Sort is not stable, so the order of ties is not fixed.
        /// </summary>
        private static int SortMonsters(KeyValuePair<Monster, float> a, KeyValuePair<Monster, float> b)
        {
            if (b.Value < a.Value)
                return 1;
            if (a.Value < b.Value)
                return -1;
            return 0;
        }
    }
}
