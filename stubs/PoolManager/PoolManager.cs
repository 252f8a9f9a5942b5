// Stand-in for PoolManager (PathologicalGames): named pools of Instantiate'd objects, despawned ones reused.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    // Pools by name; a name asked for with no live pool gets a new pool GameObject of that name.
    public sealed class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();
        bool hooked;

        public SpawnPool this[string key]
        {
            get
            {
                SpawnPool pool;
                // A missing or destroyed pool is made on the spot here; PoolManager's indexer
                // throws KeyNotFoundException for a name with no pool.
                if (pools.TryGetValue(key, out pool) && pool != null) return pool;
                pool = new GameObject(key).AddComponent<SpawnPool>();
                pool.poolName = key;
                Add(pool);
                return pool;
            }
        }

        internal void Add(SpawnPool pool)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.OnReset += pools.Clear;
            }
            pools[pool.poolName] = pool;
        }

        internal void Remove(SpawnPool pool)
        {
            SpawnPool p;
            if (pools.TryGetValue(pool.poolName, out p) && ReferenceEquals(p, pool)) pools.Remove(pool.poolName);
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";

        readonly List<Transform> spawned = new List<Transform>();
        readonly Dictionary<Transform, GameObject> prefabOf = new Dictionary<Transform, GameObject>();
        readonly Dictionary<GameObject, List<Transform>> despawned = new Dictionary<GameObject, List<Transform>>();

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name.Replace("Pool", "").Replace("(Clone)", "");
            PoolManager.Pools.Add(this);
        }

        void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }

        // A despawned instance of the prefab is reactivated if there is one, else a new one is made; it is placed at the origin under the pool.
        public Transform Spawn(GameObject prefab)
        {
            if (prefab == null) return null;
            Transform inst = null;
            List<Transform> free;
            if (despawned.TryGetValue(prefab, out free))
            {
                while (inst == null && free.Count > 0)
                {
                    inst = free[free.Count - 1];
                    free.RemoveAt(free.Count - 1);
                }
            }
            if (inst != null)
            {
                inst.position = Vector3.zero;
                inst.rotation = Quaternion.identity;
                inst.gameObject.SetActive(true);
            }
            else
            {
                GameObject go = Instantiate(prefab, Vector3.zero, Quaternion.identity);
                inst = go.transform;
                inst.SetParent(transform);
                go.SetActive(true);
            }
            spawned.Add(inst);
            prefabOf[inst] = prefab;
            return inst;
        }

        public void Despawn(Transform instance)
        {
            if (instance == null || !spawned.Remove(instance))
            {
                Debug.LogWarning("SpawnPool " + poolName + ": " + (instance == null ? "null" : instance.name) + " was not spawned by this pool");
                return;
            }
            instance.gameObject.SetActive(false);
            instance.SetParent(transform);
            GameObject prefab = prefabOf[instance];
            List<Transform> free;
            if (!despawned.TryGetValue(prefab, out free)) despawned[prefab] = free = new List<Transform>();
            free.Add(instance);
        }

        public bool IsSpawned(Transform instance)
        {
            return instance != null && spawned.Contains(instance);
        }
    }
}
