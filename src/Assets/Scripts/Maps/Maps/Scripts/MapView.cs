/*
 * Builds Unity GameObjects for a parsed Tiled map under this object. createMap walks the layers in
 * order and gives each one a child with a SortingGroup. Each non-empty tile cell becomes either a
 * prefab instance, when its properties name a prefab, or a plain sprite stamp. Each object becomes
 * a prefab instance or a Polyline. Every create* helper reads m_map, which createMap sets first,
 * and prefab work is handed to tiledPrefabSpawner.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class MapView : MonoBehaviour
{
    public bool debug;
    public TextAsset debugLevelJson;
    public TiledPrefabSpawner tiledPrefabSpawner;
    protected TiledMap m_map;

    void Start()
    {
        // Only in debug mode does the component build a map on its own, from the assigned JSON
        // asset; otherwise nothing is built until createMap is called.
        if (debug)
        {
            m_map = new TiledMap(debugLevelJson.name, debugLevelJson.text);
            createMap(this.m_map);
        }
    }

    public virtual void createMap(TiledMap p_map)
    {
        this.m_map = p_map;

        for (int i = 0; i < m_map.layers.Length; i++)
        {
            TiledLayer layer = m_map.layers[i];
            var layerObj = new GameObject(string.Format("{0}[{1}]", layer.name, layer.type));
            SortingGroup sortingGroup = layerObj.AddComponent<SortingGroup>();
            // Layer index becomes sorting order, so later layers in the map draw above earlier
            // ones.
            sortingGroup.sortingOrder = i;
            layerObj.transform.SetParent(transform);
            if (layer.type == "tilelayer")
            {
                for (int j = 0; j < layer.data.Length; j++)
                {
                    // The raw cell value is passed on as flags, while getTileId gives the id; a
                    // gid of 0 is an empty cell and is skipped.
                    uint flags = layer.data[j];
                    int gid = layer.getTileId(j);

                    if (gid > 0)
                    {
                        TiledProperties properties = m_map.getTileProperties(gid);
                        if (properties != null && properties.contains("prefab"))
                        {
                            // Cells are row-major: the column is j % width and rows count down
                            // from the top, so with width 10 and height 8, j = 23 lands at (3, 6).
                            Vector2 tilePos = new Vector2(j % layer.width, layer.height -
                                                                           Mathf.Floor((float) j / layer.width));
                            this.createTiledView<TiledView>(gid, flags, layerObj.transform, tilePos);
                        }
                        else
                        {
                            Vector2 tilePos = new Vector2(j % layer.width, layer.height -
                                                                           Mathf.Floor((float) j / layer.width));
                            this.createStamp(gid, flags, layerObj.transform, tilePos);
                        }
                    }
                }
            }
            else if (layer.type == "objectgroup")
            {
                for (int j = 0; j < layer.objects.Count; j++)
                {
                    TiledObject objectData = layer.objects[j];
                    if (objectData.objectType == TiledObject.ObjectType.ENTITY)
                    {
                        if (objectData.customProperties != null && 
                            objectData.customProperties.contains("prefab"))
                        {
                            // Entity coordinates are divided by the object's own size and y is
                            // flipped with +1, so an object at (64, 32) sized 32x32 on a 10-high
                            // map lands at (2, 10).
                            var tilePos = new Vector2((float) objectData.x / objectData.width,
                                m_map.height - (float) objectData.y / objectData.height + 1);
                            this.createTiledObject<TiledView>(objectData, layerObj.transform, tilePos);
                        }
                        else
                        {
                            DebugConsole.LogErrorFormat("Couldn't find prefab for {0}!", objectData.name);
                        }
                    }
                    else if (objectData.objectType == TiledObject.ObjectType.PATH)
                    {
                        // Path positions use the map tile size with a half-tile shift; with
                        // 16-pixel tiles, x = 40 gives 2.0. Object types other than ENTITY and
                        // PATH are ignored.
                        var tilePos = new Vector2((float) objectData.x / m_map.tilewidth - 0.5f,
                            m_map.height - (float) objectData.y / m_map.tileheight + 0.5f);
                        createPathObject(objectData, layerObj.transform, tilePos);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Non-prefab tiles get a new object carrying TiledView, SpriteRenderer and BoxCollider2D, and
    /// TiledView.initialize receives the map, gid and flags.
    /// </summary>
    public TiledView createStamp(int p_gid, uint p_flags, Transform p_parent, Vector2 p_position)
    {
        GameObject temp = new GameObject("TiledView", typeof(TiledView), typeof(SpriteRenderer), typeof(BoxCollider2D));
        temp.transform.SetParent(p_parent);
        temp.transform.localPosition = p_position;

        TiledView result = temp.GetComponent<TiledView>();
        result.initialize(m_map, p_gid, p_flags);

        return result;
    }

    /// <summary>
    /// Builds a tile from its prefab property through tiledPrefabSpawner, passing along the tile's
    /// collision info and flags; createMap calls it only for tiles that have a prefab property.
    /// </summary>
    public T createTiledView<T>(int p_gid, uint p_flags, Transform p_parent, Vector2 p_position) where T : TiledView
    {
        TiledProperties properties = m_map.getTileProperties(p_gid);
        TiledCollisionInfo collisionInfo = m_map.getTileCollisionInfo(p_gid);

        GameObject temp = null;

        if (properties != null && properties.contains("prefab"))
        {
            string prefab = properties.getProperty<string>("prefab");
            temp = tiledPrefabSpawner.spawnPrefab(m_map, collisionInfo, properties, prefab, p_flags);
            temp.transform.SetParent(p_parent);
            temp.transform.localPosition = p_position;
        }

        return temp.GetComponent<T>();
    }

    /// <summary>
    /// Resolves a string id through the map's uidToGid table; an unknown id logs an error and
    /// returns null instead of spawning.
    /// </summary>
    public T createTiledView<T>(string p_id, uint p_flags, Transform p_parent, Vector2 p_position) where T : TiledView
    {
        if (m_map.uidToGid.ContainsKey(p_id))
        {
            return createTiledView<T>(m_map.uidToGid[p_id], p_flags, p_parent, p_position);
        }
        else
        {
            DebugConsole.LogErrorFormat("No mapped id {0} found!", p_id);
            return null;
        }
    }

    public T createTiledObject<T>(TiledObject p_object, Transform p_parent, Vector2 p_position) where T : TiledView
    {
        GameObject temp = tiledPrefabSpawner.spawnTiledObjectPrefab(m_map, p_object);
        temp.transform.SetParent(p_parent);
        temp.transform.localPosition = p_position;

        return temp.GetComponent<T>();
    }

    /// <summary>
    /// Creates an empty Polyline and lets it build its point children from the object's polyline
    /// data.
    /// </summary>
    public Polyline createPathObject(TiledObject p_object, Transform p_parent, Vector2 p_position)
    {
        GameObject temp = new GameObject("Polyline", typeof(Polyline));
        temp.transform.SetParent(p_parent);
        temp.transform.localPosition = p_position;

        Polyline result = temp.GetComponent<Polyline>();
        result.initialize(m_map, p_object);

        return result;
    }
}
