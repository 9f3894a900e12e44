/*
 * Acts as the central pool registry: a singleton that maps prefab names to prefabs and keeps one
 * PoolGroup per EntityType, each on its own child GameObject of the controller. Initialize must
 * run before CreatePoolGroup(string, int). That method looks up the prefab, picks the group from
 * its Entity type (NONE otherwise), creates or grows the pool, and recursively pools the prefab's
 * declared dependencies. Group state is static and lasts until ClearAllPools resets it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

[ExecuteInEditMode]
public class PoolController : Singleton<PoolController>
{
    public List<GameObject> prefabs;
    public Dictionary<string, GameObject> prefabMap;

    public static List<PoolGroup> poolGroups;

    public static Dictionary<EntityType, PoolGroup> poolGroupMap;

    public void OnEnable()
    {
        if (!Application.isPlaying)
        {
            // In the editor, not in play mode, the prefab list is re-sorted by name each time the
            // component is enabled.
            prefabs = prefabs.OrderBy((x) => x.name).ToList();
        }
    }

    public void Initialize()
    {
        prefabMap = new Dictionary<string, GameObject>();

        for (int i = 0; i < prefabs.Count; i++)
        {
            // Dictionary.Add throws on a repeated key, so every prefab name in the list must be
            // unique.
            prefabMap.Add(prefabs[i].name, prefabs[i]);
        }
    }

    public static EntityType CreatePoolGroup(string _name, int _size)
    {
        if (!Instance.prefabMap.ContainsKey(_name))
        {
            DebugConsole.LogErrorFormat("No prefab with name {0}.", _name);
            return EntityType.NONE;
        }

        GameObject obj = Instance.prefabMap[_name];
        Entity ent = obj.GetComponent<Entity>();
        IPoolDependency poolDepend = obj.GetComponent<IPoolDependency>();
        // There are three cases: an Entity uses its own EntityType group, while an IPoolDependency
        // without an Entity and a plain prefab both go to the NONE group.
        if (ent)
        {
            PoolGroup pool = GetPool(ent.EntityType);

            // Returns early when the existing pool already holds enough copies, so dependencies
            // are not revisited. For example, an existing pool of 5 with a request for 3 returns
            // here, while a request for 8 rebuilds it at 8.
            if (pool.pools.ContainsKey(obj.name))
            {
                if (pool.pools[obj.name].size >= _size)
                {
                    return ent.EntityType;
                }
            }

            pool.CreatePool(obj, _size);

            List<EntityPrefabDependency> objsToCreate = ent.GetPrefabDependencies();
            if (objsToCreate != null)
            {
                for (int i = 0; i < objsToCreate.Count; i++)
                {
                    // Each dependency goes through the same name lookup and may land in a
                    // different group; the returned type is ignored.
                    CreatePoolGroup(objsToCreate[i].name, objsToCreate[i].count);
                }
            }

            return ent.EntityType;
        }
        else if (poolDepend != null)
        {
            PoolGroup pool = GetPool(EntityType.NONE);

            if (pool.pools.ContainsKey(obj.name))
            {
                if (pool.pools[obj.name].size >= _size)
                {
                    return EntityType.NONE;
                }
            }

            pool.CreatePool(obj, _size);

            List<EntityPrefabDependency> objsToCreate = poolDepend.GetPrefabDependencies();
            if (objsToCreate != null)
            {
                for (int i = 0; i < objsToCreate.Count; i++)
                {
                    CreatePoolGroup(objsToCreate[i].name, objsToCreate[i].count);
                }
            }

            return EntityType.NONE;
        }
        else
        {
            // A prefab with neither component is pooled without following any dependencies.
            PoolGroup pool = GetPool(EntityType.NONE);

            if (pool.pools.ContainsKey(obj.name))
            {
                if (pool.pools[obj.name].size >= _size)
                {
                    return EntityType.NONE;
                }
            }

            pool.CreatePool(obj, _size);
            return EntityType.NONE;
        }
    }

    public static void CreatePoolGroup(EntityType e)
    {
        // The static collections are created lazily on first use and recreated by ClearAllPools.
        if (poolGroups == null)
        {
            poolGroups = new List<PoolGroup>();
            poolGroupMap = new Dictionary<EntityType, PoolGroup>();
        }

        if (poolGroupMap.ContainsKey(e))
        {
            return;
        }

        // The group's GameObject is named after the enum value and parented to the controller, so
        // ClearAllPools can find it.
        GameObject poolGroup = new GameObject(e.ToString());
        Transform transform = poolGroup.transform;
        transform.SetParent(Instance.transform);

        PoolGroup pool = new PoolGroup();
        pool.Initialize(e, transform);

        poolGroups.Add(pool);
        poolGroupMap.Add(e, pool);

    }

    public static PoolGroup GetPool(EntityType e)
    {
        // Creating the group first means the lookup below always finds a group.
        CreatePoolGroup(e);
        return poolGroupMap[e];
    }

    public static void ClearAllPools()
    {
        // Destroying each group object also takes with it every pooled instance parented beneath
        // it, active or not.
        for (int i = Instance.transform.childCount - 1; i > -1; i--)
        {
            Destroy(Instance.transform.GetChild(i).gameObject);
        }

        // Only the group collections are reset; prefabMap stays, so pools can be created again
        // without calling Initialize.
        poolGroups = new List<PoolGroup>();
        poolGroupMap = new Dictionary<EntityType, PoolGroup>();

        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }
}
