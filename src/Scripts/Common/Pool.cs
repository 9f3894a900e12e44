/*
 * Pools instances of one prefab, split between a spawned list and a despawned list, so inactive
 * copies are reused instead of instantiated again. Initialize builds the requested number of
 * inactive copies under root. Spawn moves one from despawned to spawned, reparents it under
 * manager and activates it, adding one more copy when none is free. Despawn reverses that move,
 * and Clear destroys every instance and resets the pool so Initialize can run again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[Serializable]
public class ObjectPool
{
    public List<GameObject> spawned;
    public List<GameObject> despawned;

    public Transform manager;
    public Transform root;

    public GameObject prefab;

    /// <summary>
    /// Counts instances made by CreateNewObject, spawned or not. Initialize adds to it without
    /// resetting it, so a fresh or cleared pool given 5 ends at 5.
    /// </summary>
    public int size;

    /// <summary>
    /// True when no free instance is left, and also before Initialize has created the list.
    /// </summary>
    public bool Empty
    {
        get
        {
            if (despawned == null || despawned.Count == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public void Initialize(Transform _manager, Transform _root, GameObject _prefab, int _size)
    {
        this.manager = _manager;
        this.root = _root;
        this.prefab = _prefab;

        spawned = new List<GameObject>();
        despawned = new List<GameObject>();

        for (int i = 0; i < _size; i++)
        {
            CreateNewObject();
        }
    }

    public void CreateNewObject()
    {
        GameObject newObj = UnityEngine.Object.Instantiate(prefab, Vector2.zero, Quaternion.identity) as GameObject;
        newObj.transform.SetParent(root);
        newObj.SetActive(false);
        // Resets the name to the prefab's name, which PoolGroup uses as the key when it routes
        // Despawn by obj.name.
        newObj.name = prefab.name;

        despawned.Add(newObj);

        size++;
    }

    public T Spawn<T>() where T : Component
    {
        // Grows one copy per Spawn while exhausted: with 5 copies all in use, a sixth Spawn
        // creates one and size becomes 6.
        if (Empty)
        {
            CreateNewObject();
            DebugConsole.LogFormat("Increasing Pool {0} size now: {1}", prefab.name, size);
        }

        GameObject obj = despawned[0];
        despawned.Remove(obj);
        spawned.Add(obj);

        obj.transform.SetParent(manager);
        obj.SetActive(true);

        // The object is already active and in spawned even if it has no T component, in which case
        // null is returned.
        return obj.GetComponent<T>();
    }

    public void Despawn(GameObject target)
    {

        if (spawned == null)
        {
            return;
        }

        if (target == null)
        {
            return;
        }

        // An object already in despawned is only hidden and reparented again, with a warning. An
        // object this pool never made is destroyed.
        if (!spawned.Contains(target))
        {
            if (despawned.Contains(target))
            {
                target.SetActive(false);
                target.transform.SetParent(root);
                DebugConsole.LogWarningFormat("Target object was in despawned list {0}", target.name);
                return;
            }

            DebugConsole.LogWarningFormat("Target object was not in pool {0}. Destroying now.", target.name);
            UnityEngine.Object.Destroy(target);
        }
        else
        {
            spawned.Remove(target);
            despawned.Add(target);

            target.SetActive(false);
            target.transform.SetParent(root);
        }
    }

    public void DespawnAll()
    {
        if (spawned == null)
            return;

        // Iterates backwards because each Despawn removes its entry from spawned.
        for (int i = spawned.Count - 1; i >= 0; i--)
        {
            Despawn(spawned[i]);
        }

        spawned.Clear();
    }

    public void Clear()
    {
        // Despawning first moves every instance into despawned, so the loop below destroys in-use
        // copies too.
        DespawnAll();

        if (despawned == null)
            return;

        for (int i = 0; i < despawned.Count; i++)
        {
            UnityEngine.Object.Destroy(despawned[i]);
        }

        // With the prefab cleared, Initialize must run before the next Spawn.
        prefab = null;

        spawned.Clear();
        despawned.Clear();
        size = 0;
    }
}
