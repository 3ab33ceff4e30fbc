/*
 * A pool of copies per prefab. CreatePool makes inactive copies ahead of time, Spawn hands out a
 * pooled copy (or a new one) active, Recycle deactivates a spawned copy and gives it back to its
 * pool; an object that did not come from a pool is destroyed. Copies destroyed meanwhile (for
 * example with their scene) are skipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolExtensions
{
    private static readonly Dictionary<GameObject, List<GameObject>> pooledObjects = new Dictionary<GameObject, List<GameObject>>(ReferenceEqualityComparer.Instance);

    private static readonly Dictionary<GameObject, GameObject> spawnedObjects = new Dictionary<GameObject, GameObject>(ReferenceEqualityComparer.Instance);

    public static void CreatePool(this GameObject prefab, int initialPoolSize)
    {
        if (prefab == null)
        {
            return;
        }
        List<GameObject> list;
        if (!pooledObjects.TryGetValue(prefab, out list))
        {
            list = new List<GameObject>();
            pooledObjects.Add(prefab, list);
        }
        list.RemoveAll(o => o == null);
        while (list.Count < initialPoolSize)
        {
            GameObject obj = UnityEngine.Object.Instantiate(prefab);
            obj.SetActive(false);
            list.Add(obj);
        }
    }

    public static GameObject Spawn(this GameObject prefab)
    {
        if (prefab == null)
        {
            return null;
        }
        GameObject obj = null;
        List<GameObject> list;
        if (pooledObjects.TryGetValue(prefab, out list))
        {
            while (obj == null && list.Count > 0)
            {
                obj = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
            }
        }
        if (obj == null)
        {
            obj = UnityEngine.Object.Instantiate(prefab);
        }
        if (spawnedObjects.Count > 1000)
        {
            ForgetDestroyed();
        }
        spawnedObjects[obj] = prefab;
        obj.SetActive(true);
        return obj;
    }

    public static void Recycle(this GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        GameObject prefab;
        if (spawnedObjects.TryGetValue(obj, out prefab))
        {
            spawnedObjects.Remove(obj);
            obj.SetActive(false);
            List<GameObject> list;
            if (!pooledObjects.TryGetValue(prefab, out list))
            {
                list = new List<GameObject>();
                pooledObjects.Add(prefab, list);
            }
            list.Add(obj);
        }
        else if (!IsPooled(obj))
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

    private static bool IsPooled(GameObject obj)
    {
        foreach (List<GameObject> list in pooledObjects.Values)
        {
            if (list.Exists(o => ReferenceEquals(o, obj)))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Drops the copies that were destroyed while spawned (with their scene).</summary>
    private static void ForgetDestroyed()
    {
        List<GameObject> dead = new List<GameObject>();
        foreach (GameObject obj in spawnedObjects.Keys)
        {
            if (obj == null)
            {
                dead.Add(obj);
            }
        }
        foreach (GameObject obj in dead)
        {
            spawnedObjects.Remove(obj);
        }
    }
}
