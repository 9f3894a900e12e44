/*
 * Creates GameObjects from prefabs named by Tiled data, looking first in the inspector-assigned
 * list and then under Resources. spawnPrefab applies a tile's flip flags and, when collision info
 * is given, fits its BoxCollider2D through TiledView's static helpers; spawnTiledObjectPrefab
 * takes the prefab name from the object's "prefab" property and hands the object to any TiledView
 * on the result.
 */
using System.Collections.Generic;
using UnityEngine;

public class TiledPrefabSpawner : MonoBehaviour
{
    public List<GameObject> prefabs;

    public GameObject spawnPrefab(TiledMap p_map, TiledCollisionInfo p_collisionInfo, TiledProperties p_properties, string p_prefab, uint p_flags)
    {
        GameObject result = instantiate(p_prefab);
        TiledView.applyFlags(result.transform, p_flags);
        if (p_collisionInfo != null)
        {
            TiledView.applyCollision(p_map, p_collisionInfo, result.GetComponent<BoxCollider2D>());
        }
        return result;
    }

    public GameObject spawnTiledObjectPrefab(TiledMap p_map, TiledObject p_object)
    {
        GameObject result = instantiate(p_object.customProperties.getProperty<string>("prefab"));

        TiledView view = result.GetComponent<TiledView>();
        if (view)
        {
            view.initialize(p_map, p_object);
        }
        return result;
    }

    GameObject instantiate(string p_prefab)
    {
        // A list entry wins over a Resources asset of the same name, and null entries are skipped.
        GameObject prefab = prefabs != null ? prefabs.Find(x => x != null && x.name == p_prefab) : null;
        if (prefab == null)
        {
            prefab = Resources.Load<GameObject>(p_prefab);
        }

        GameObject result = Instantiate(prefab);
        result.name = p_prefab;
        return result;
    }
}
