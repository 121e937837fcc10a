/*
 * Keeps inactive instances for reuse in three static pools keyed by name: components, plain game
 * objects and TinyCmp wrappers. Each Spawn takes an entry from the matching pool when one is
 * available, then moves and activates it; otherwise it creates a new instance. Each Despawn
 * deactivates an instance and adds it to the pool for its name. Component pools are keyed by
 * object name, which Instantiate sets to the prefab name so Spawn and Despawn agree. Game object
 * and TinyCmp pools use a name given by the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CALNEVEL
{
    public static class ObjectPooling
    {
        static Dictionary<string, List<Component>> componentPools = new Dictionary<string, List<Component>>();
        static Dictionary<string, List<GameObject>> gameObjectPools = new Dictionary<string, List<GameObject>>();
        static Dictionary<string, List<TinyCmp>> tinyCmpPools = new Dictionary<string, List<TinyCmp>>();

        public static Transform objectPoolsTransform;

        public static void Initialize()
        {
        }

        // Spawn a single component
        public static T Spawn<T>(T prefab, Vector3 pos, Quaternion rot) where T : Component
        {
            string name = prefab.name;
            Component component = null;
            List<Component> pool;
            if (componentPools.TryGetValue(name, out pool))
            {
                if (pool.Count > 0)
                {
                    component = pool.Dequeue();
                    // A destroyed Unity object compares equal to null, so such an entry is
                    // discarded and the spawn is retried.
                    if (component == null || component.transform == null)
                    {
                        // Due to bugs in Unity, we sometimes have to leak a component as it seems to be already deleted at this point, but still count as not null.
                        // Log the leak, let it deallocate (just by dropping from queue, causing GC) and retry to spawn another component.
                        Game.Log("Trying to spawn non-existent component from object pool", LogType.Warning);
                        return Spawn(prefab, pos, rot);
                    }
                    else
                    {
                        var trans = component.transform;
                        trans.position = pos;
                        trans.rotation = rot;
                    }
                }
                else
                {
                    // A pool that exists but is empty falls back to a new instance, as does a name
                    // that has no pool yet.
                    component = Instantiate(prefab, pos, rot);
                }
            }
            else
            {
                component = Instantiate(prefab, pos, rot);
            }
            if (component)
                component.gameObject.SetActive(true);
            return component as T;
        }

        // Spawn a single game object
        public static GameObject Spawn(GameObject prefab, string name, Vector3 pos, Quaternion rot, Transform parent = null)
        {
            GameObject go = null;
            List<GameObject> pool;
            if (gameObjectPools.TryGetValue(name, out pool))
            {
                if (pool.Count > 0)
                {
                    go = pool.Dequeue();
                    if (go == null)
                    {
                        Game.Log("Trying to spawn non-existent game object from object pool", LogType.Warning);
                        return Spawn(prefab, name, pos, rot, parent);
                    }
                    var trans = go.transform;
                    // worldPositionStays is false, but position and rotation are set in world
                    // space right after, so the object ends at pos and rot under its new parent.
                    trans.SetParent(parent, false);
                    trans.position = pos;
                    trans.rotation = rot;
                }
                else
                {
                    go = Instantiate(prefab, pos, rot, parent);
                }
            }
            else
            {
                go = Instantiate(prefab, pos, rot, parent);
            }
            if (go)
                go.gameObject.SetActive(true);
            return go;
        }

        // Spawn a TinyCmp
        public static TinyCmp Spawn<T>(string tinyCmpName, GameObject prefab = null) where T : TinyCmp, new()
        {
            T go = default(T);
            List<TinyCmp> pool;
            if (tinyCmpPools.TryGetValue(tinyCmpName, out pool))
            {
                if (pool.Count > 0)
                {
                    go = pool.Dequeue() as T;
                }
                else
                {
                    // New TinyCmp instances come from the parameterless constructor and are then
                    // built by Spawn, from the prefab when one is given.
                    go = new T();
                    if (prefab == null)
                        go.Spawn();
                    else
                        go.Spawn(prefab);
                }
            }
            else
            {
                go = new T();
                if (prefab == null)
                    go.Spawn();
                else
                    go.Spawn(prefab);
            }

            if (go != null)
                go.gameObject.SetActive(true);
            return go;
        }

        // Despawn a single component
        public static void Despawn(Component instance)
        {
            if (Game.SanityCheck(instance as Component))
            {
                // The instance is deactivated before pooling, and the Contains check keeps a
                // repeated Despawn from adding the same instance twice.
                instance.gameObject.SetActive(false);

                string name = instance.name;
                List<Component> pool;
                if (componentPools.TryGetValue(name, out pool))
                {
                    if (!pool.Contains(instance))
                        pool.Add(instance);
                }
                else
                {
                    pool = new List<Component>();
                    pool.Add(instance);
                    componentPools.Add(name, pool);
                }
            }
        }

        // Despawn a single game object
        public static void Despawn(GameObject instance, string name)
        {
            if (Game.SanityCheck(instance))
            {
                instance.gameObject.SetActive(false);

                List<GameObject> pool;
                if (gameObjectPools.TryGetValue(name, out pool))
                {
                    if (!pool.Contains(instance))
                        pool.Add(instance);
                }
                else
                {
                    pool = new List<GameObject>();
                    pool.Add(instance);
                    // Unlike the component pools, these pools are keyed by the name passed in, not
                    // by the object's name.
                    gameObjectPools[name] = pool;
                }
            }
        }

        // Despawn a TinyCmp
        public static void Despawn(TinyCmp instance, string name)
        {
            if (Game.SanityCheck(instance != null))
            {
                instance.gameObject.SetActive(false);

                List<TinyCmp> pool;
                if (tinyCmpPools.TryGetValue(name, out pool))
                {
                    if (!pool.Contains(instance))
                        pool.Add(instance);
                }
                else
                {
                    pool = new List<TinyCmp>();
                    pool.Add(instance);
                    tinyCmpPools[name] = pool;
                }
            }
        }

        /// <summary>
        /// With asSpawned false, the default here, each new instance is despawned into its pool
        /// right away, which fills the pool ahead of use. A count of 5 leaves 5 inactive instances
        /// under the prefab's name.
        /// </summary>
        public static T[] SpawnFill<T>(T prefab, Vector3 pos, Quaternion rot, int count, bool asSpawned = false) where T : Component
        {
            T[] instances = new T[count];
            for (int i = 0; i < count; i++)
                instances[i] = Instantiate(prefab, pos, rot, asSpawned);
            return instances;
        }

        private static T Instantiate<T>(T prefab, Vector3 pos, Quaternion rot, bool asSpawned = true) where T : Component
        {
            T instance = GameObject.Instantiate(prefab, pos, rot);
            // Unity gives clones a suffixed name, so resetting the name makes Despawn file the
            // instance under the same key Spawn looks up.
            instance.name = prefab.name;
            if (!asSpawned)
                Despawn(instance as Component);
            return instance;
        }

        private static GameObject Instantiate(GameObject prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            var instance = GameObject.Instantiate(prefab, pos, rot, parent);
            return instance;
        }

        public static Coroutine DespawnDelay(Component component, float time)
        {
            return Game.StartCR(DespawnDelayCR(component, time));
        }

        static IEnumerator DespawnDelayCR(Component component, float time)
        {
            yield return new WaitForSeconds(time);
            // Skips components destroyed or already deactivated during the wait, such as ones
            // despawned in the meantime.
            if (component != null && component.gameObject.activeSelf)
                Despawn(component);
        }

        /// <summary>
        /// Only component pools are scanned: each matching pooled component's game object is
        /// destroyed and removed from its pool.
        /// </summary>
        public static void DestroyAll(Predicate<Component> match)
        {
            foreach (var componentPool in componentPools)
            {
                var pool = componentPool.Value;
                if (pool == null)
                    continue;
                // The index advances only when nothing is removed, so RemoveAt does not skip the
                // entry that shifts into slot i.
                for (int i = 0; i < pool.Count;)
                {
                    var component = pool[i];
                    if (component != null && match(component))
                    {
                        Game.DestroyIt(component.gameObject);
                        pool.RemoveAt(i);
                    }
                    else
                        ++i;
                }
            }
        }
    }
}
