using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ObjectPool for PoolObjects, with the same rules. It keeps no state of its own, so Get is a
/// plain instance that needs no scene object.
/// </summary>
public class ObjectPool2 {

    public static readonly ObjectPool2 Get = new ObjectPool2();

    public static void PreloadObjects(int totalPreloadObjects, PoolObject prefab, Transform parent, List<PoolObject> list) {
        for (int i = 0; i < totalPreloadObjects; i++) {
            Create(prefab, parent, list);
        }
    }

    /// <summary>
    /// ObjectPool makes the copy: named after the prefab, under parent, inactive.
    /// </summary>
    static PoolObject Create(PoolObject prefab, Transform parent, List<PoolObject> list) {
        List<GameObject> created = new List<GameObject>();
        ObjectPool.PreloadObjects(1, prefab.gameObject, parent, created);
        PoolObject poolObject = created[0].GetComponent<PoolObject>();
        list.Add(poolObject);
        return poolObject;
    }

    /// <summary>
    /// Returns an inactive object of the prefab's name without activating it, or a new one.
    /// </summary>
    public PoolObject Object(PoolObject prefab, Transform parent, List<PoolObject> list) {
        for (int i = 0; i < list.Count; i++) {
            if (!list[i].gameObject.activeSelf && prefab.name == list[i].name) {
                return list[i];
            }
        }
        return Create(prefab, parent, list);
    }
}
