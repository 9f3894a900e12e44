/*
 * Holds every ObjectPool for one EntityType, keyed by prefab name. Under the group transform,
 * RootParent has one "_Root" child per pool that holds inactive copies, and ObjectParent holds
 * active ones. CreatePool adds a pool or rebuilds a smaller one, and Spawn and Despawn route by
 * name, so Despawn depends on instances keeping their prefab name. For an unknown name, Spawn asks
 * PoolController to create a pool, which may end up in another group.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class PoolGroup
{
    public const int DEFAULT_POOL_SIZE = 5;
    /// <summary>
    /// Counts the children of ObjectParent, which holds the active copies of every pool in this
    /// group.
    /// </summary>
    public int SpawnedCount { get { return spawnedParent.childCount; } }

    public EntityType groupId;

    public Transform root;
    public Transform rootParent;

    public Transform spawnedParent;

    //Each ObjectPool root.
    public Dictionary<string, Transform> roots;

    //Each ObjectPool by prefab name.
    public Dictionary<string, ObjectPool> pools;

    public List<ObjectPool> poolList;

    public void Initialize(EntityType _groupId, Transform _root)
    {
        this.groupId = _groupId;
        this.root = _root;

        rootParent = new GameObject("RootParent").transform;
        spawnedParent = new GameObject("ObjectParent").transform;

        rootParent.SetParent(root);
        spawnedParent.SetParent(root);

        roots = new Dictionary<string, Transform>();
        pools = new Dictionary<string, ObjectPool>();
        poolList = new List<ObjectPool>();
    }

    public void CreatePool(GameObject prefab, int size)
    {
        if (pools.ContainsKey(prefab.name))
        {
            // Pools only grow here. An existing pool of 5 asked for 3 is left unchanged; asked for
            // 8, it is cleared and rebuilt with 8 under the same "_Root".
            if (pools[prefab.name].size < size)
            {
                // Clearing destroys copies that are currently spawned as well as the free ones.
                pools[prefab.name].Clear();
                pools[prefab.name].Initialize(spawnedParent, roots[prefab.name], prefab, size);
            }
        }
        else
        {
            Transform root = new GameObject(prefab.name + "_Root").transform;
            root.position = Vector3.zero;
            root.SetParent(rootParent);
            roots.Add(prefab.name, root);

            ObjectPool newPool = new ObjectPool();
            pools.Add(prefab.name, newPool);
            poolList.Add(newPool);
            pools[prefab.name].Initialize(spawnedParent, roots[prefab.name], prefab, size);
        }
    }

    public T Spawn<T>(string name) where T : Component
    {
        if (!pools.ContainsKey(name))
        {
            DebugConsole.LogWarningFormat("No Pool {0} Found In Group {1}: Creating one now!", name, groupId);
            // Creates a pool of one copy. The prefab's own EntityType decides the group, so the
            // spawn is served by that group rather than this one.
            EntityType type = PoolController.CreatePoolGroup(name, 1);
            var group = PoolController.GetPool(type);
            // When no prefab has this name, CreatePoolGroup only ensures the NONE group, which
            // then has no such pool.
            if (group == null || !group.pools.ContainsKey(name))
            {
                DebugConsole.LogErrorFormat("No Pool {0} Could Be Created In Group {1}!", name, groupId);
                return null;
            }
            return group.Spawn<T>(name);
        }

        return pools[name].Spawn<T>();
    }

    public void Despawn(GameObject obj)
    {
        // Routing uses obj.name, so a renamed instance is reported as having no pool.
        if (!obj || !pools.ContainsKey(obj.name))
        {
            DebugConsole.LogErrorFormat("No Pool {0} Found In Group {1}!", obj ? obj.name : "null", groupId);
            return;
        }

        pools[obj.name].Despawn(obj);
    }

    public void DespawnPool(string pool)
    {
        // Throws KeyNotFoundException for a name with no pool.
        pools[pool].DespawnAll();
    }

    public void DespawnAll()
    {
        for (int i = 0; i < poolList.Count; i++)
        {
            poolList[i].DespawnAll();
        }
    }

    public void Clear()
    {
        for (int i = 0; i < poolList.Count; i++)
        {
            poolList[i].Clear();
        }

        // Fresh collections mean a later CreatePool for the same name builds a new "_Root" object.
        poolList = new List<ObjectPool>();
        roots = new Dictionary<string, Transform>();
        pools = new Dictionary<string, ObjectPool>();
    }
}
