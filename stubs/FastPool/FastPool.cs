// Stand-in for FastPool (FastPoolManager and its pools): reuses deactivated clones of a prefab.
using System.Collections.Generic;
using UnityEngine;

public class FastPool
{
    internal GameObject prefab;
    readonly List<GameObject> cache = new List<GameObject>();

    public FastPool(GameObject prefab)
    {
        this.prefab = prefab;
    }

    public GameObject FastInstantiate(Transform parent = null)
    {
        cache.RemoveAll(o => o == null);
        GameObject go;
        if (cache.Count > 0)
        {
            go = cache[cache.Count - 1];
            cache.RemoveAt(cache.Count - 1);
            go.transform.SetParent(parent, false);
            go.SetActive(true);
            return go;
        }
        if (prefab == null)
        {
            Debug.LogError("FastPool: the pool has no prefab");
            return null;
        }
        go = Object.Instantiate(prefab);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.SetActive(true);
        return go;
    }

    public T FastInstantiate<T>(Transform parent = null) where T : Component
    {
        GameObject go = FastInstantiate(parent);
        return go == null ? null : go.GetComponent<T>();
    }

    public void FastDestroy(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        go.SetActive(false);
        if (!cache.Contains(go))
        {
            cache.Add(go);
        }
    }
}

public static class FastPoolManager
{
    static readonly Dictionary<int, FastPool> pools = new Dictionary<int, FastPool>();

    static FastPoolManager()
    {
        Host.Cleared += pools.Clear;
    }

    public static FastPool GetPool(int id, GameObject prefab = null, bool createIfNotExists = true)
    {
        if (!pools.TryGetValue(id, out FastPool pool) && createIfNotExists)
        {
            pool = new FastPool(prefab);
            pools[id] = pool;
        }
        if (pool != null && pool.prefab == null)
        {
            pool.prefab = prefab;
        }
        return pool;
    }
}
