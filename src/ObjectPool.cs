/*
 * Keeps a list of inactive instances per prefab and a map from each spawned instance back to its
 * prefab. Spawn reuses the most recently pooled instance or instantiates a new one, then places,
 * activates and records it. Recycle uses that map to find the prefab whose list the instance goes
 * back to, and GetSpawned reads the same map to list live instances.
 */
using System.Collections.Generic;
using UnityEngine;

// Pools instances of a prefab: Spawn reuses a recycled instance when there is one, Recycle
// deactivates an instance and keeps it for the next Spawn.
public static class ObjectPool
{
    /// <summary>
    /// Keyed by prefab GameObject; GetPool creates an empty list the first time a prefab is seen.
    /// </summary>
    private static readonly Dictionary<GameObject, List<GameObject>> _pooled = new Dictionary<GameObject, List<GameObject>>();
    /// <summary>
    /// Instance to prefab for instances handed out by Spawn and not yet recycled; an instance
    /// destroyed elsewhere keeps its entry, which is why GetSpawned skips null keys.
    /// </summary>
    private static readonly Dictionary<GameObject, GameObject> _spawned = new Dictionary<GameObject, GameObject>();

    public static void CreatePool<T>(T prefab, int initialPoolSize) where T : Component
    {
        List<GameObject> pool = GetPool(prefab.gameObject);
        // Only tops the pool up, so a pool already this size is left alone; these prewarmed
        // instances enter _spawned only once spawned.
        while (pool.Count < initialPoolSize)
        {
            GameObject instance = Object.Instantiate(prefab.gameObject);
            instance.SetActive(false);
            pool.Add(instance);
        }
    }

    public static T Spawn<T>(T prefab, Transform parent, Vector3 position) where T : Component
    {
        List<GameObject> pool = GetPool(prefab.gameObject);
        // Drops instances destroyed elsewhere, which Unity reports as equal to null.
        pool.RemoveAll(instance => instance == null);
        GameObject spawned;
        if (pool.Count > 0)
        {
            // Taking from the end reuses the most recently recycled instance and avoids shifting
            // the list.
            spawned = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }
        else
        {
            spawned = Object.Instantiate(prefab.gameObject);
        }
        spawned.transform.SetParent(parent);
        spawned.transform.position = position;
        // Activated last, so its OnEnable already sees the new parent and world position.
        spawned.SetActive(true);
        _spawned[spawned] = prefab.gameObject;
        return spawned.GetComponent<T>();
    }

    // An instance that did not come from Spawn is destroyed instead.
    public static void Recycle<T>(T obj) where T : Component
    {
        GameObject instance = obj.gameObject;
        if (_spawned.TryGetValue(instance, out GameObject prefab))
        {
            _spawned.Remove(instance);
            instance.SetActive(false);
            GetPool(prefab).Add(instance);
        }
        else
        {
            Object.Destroy(instance);
        }
    }

    public static List<T> GetSpawned<T>(T prefab, List<T> list, bool appendList) where T : Component
    {
        if (list == null)
            list = new List<T>();
        if (!appendList)
            list.Clear();
        // Destroyed instances are skipped so the caller never receives a null component.
        foreach (KeyValuePair<GameObject, GameObject> pair in _spawned)
            if (pair.Value == prefab.gameObject && pair.Key != null)
                list.Add(pair.Key.GetComponent<T>());
        return list;
    }

    private static List<GameObject> GetPool(GameObject prefab)
    {
        if (!_pooled.TryGetValue(prefab, out List<GameObject> pool))
            _pooled[prefab] = pool = new List<GameObject>();
        return pool;
    }
}
