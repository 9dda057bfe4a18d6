/*
 * Reuses inactive GameObjects kept in caller-owned lists and instantiates more only when none fit;
 * Get points at the first pool instance to run Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    public static ObjectPool Get;

    void Awake()
    {
        if (Get == null)
        {
            Get = this;
        }
    }

    public static void PreloadObjects(int totalPreloadObjects, GameObject prefab, Transform parent, List<GameObject> list)
    {
        for (int i = 0; i < totalPreloadObjects; i++)
        {
            Create(prefab, parent, list);
        }
    }

    static GameObject Create(GameObject prefab, Transform parent, List<GameObject> list)
    {
        GameObject go = Instantiate(prefab);
        // Dropping the clone suffix lets Object match pooled items to their prefab by name.
        go.name = prefab.name;
        go.transform.parent = parent;
        go.SetActive(false);
        list.Add(go);
        return go;
    }


    public GameObject Object(GameObject prefab, Transform parent, List<GameObject> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].activeSelf && prefab.name == list[i].name)
            {
                // The item is returned still inactive; the caller must activate it, or the next
                // call returns the same object again.
                return list[i];
            }
        }
        return Create(prefab, parent, list);
    }

    public GameObject RandomObject(GameObject prefab, Transform parent, List<GameObject> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // Takes the first inactive entry from any prefab; prefab is used only when a new
            // object has to be created.
            if (!list[i].activeSelf)
            {

                return list[i];
            }
        }
        return Create(prefab, parent, list);
    }
}
