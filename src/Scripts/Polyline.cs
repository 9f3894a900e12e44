/*
 * Turns a Tiled polyline object into a GameObject whose children mark its points in tile units,
 * and each frame draws a red debug line between the first two points.
 */
using UnityEngine;

public class Polyline : TiledView
{
    public string pathId;

    /// <summary>
    /// Polylines need object data, so the gid-based initializer only logs an error.
    /// </summary>
    public override void initialize(TiledMap p_map, int p_gid, uint p_flags)
    {
        DebugConsole.LogError("Trying to initialize polyline using wrong initialization method!");
    }

    public override void initialize(TiledMap p_map, TiledObject p_object)
    {
        this.m_map = p_map;
        this.m_tiledObject = p_object;
        this.m_properties = m_tiledObject.customProperties;

        m_pixelSize = 1f / this.m_map.tilewidth;

        // When a pathId property exists it also becomes the GameObject's name; customProperties
        // must be non-null here.
        if (m_properties.contains("pathId"))
        {
            pathId = m_properties.getProperty<string>("pathId");
            name = pathId;
        }

        for (int i = 0; i < m_tiledObject.polyline.Length; i++)
        {
            TiledObject.Point pos = m_tiledObject.polyline[i];
            var pos_obj = new GameObject(string.Format("point[{0}]", i));
            pos_obj.transform.SetParent(transform);
            // Point offsets are in pixels relative to the object. With 32-pixel tiles, (64, 32)
            // becomes (2, -1), with y negated so that points lower in the map sit lower in the
            // scene.
            pos_obj.transform.localPosition = new Vector2(pos.x * m_pixelSize, -pos.y * m_pixelSize);
        }
    }

    private void Update()
    {
        if (transform.childCount > 1)
        {
            Debug.DrawLine(transform.GetChild(0).position, transform.GetChild(1).position, Color.red);
        }
    }
}
