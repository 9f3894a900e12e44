/*
 * Sets up a map tile or map object instance from Tiled data. The tile overload loads the sprite
 * from Resources at Tiles/<map name>/<gid>, then applies flip flags and collision through the same
 * static helpers TiledPrefabSpawner uses. The object overload stores the object and its custom
 * properties and takes its name when it has one. Both treat one tile width as one world unit.
 */
using UnityEngine;

public class TiledView : MonoBehaviour
{
    /// <summary>
    /// These are the two highest bits of the gid word, and applyFlags tests each one on its own.
    /// </summary>
    public const uint FLIPPED_HORIZONTALLY = 0x80000000;
    public const uint FLIPPED_VERTICALLY = 0x40000000;

    protected TiledMap m_map;
    protected TiledObject m_tiledObject;
    protected TiledProperties m_properties;
    protected float m_pixelSize;

    public virtual void initialize(TiledMap p_map, int p_gid, uint p_flags)
    {
        m_map = p_map;
        m_properties = p_map.getTileProperties(p_gid);
        // With a tilewidth of 32, one pixel is 0.03125 units, so a tile spans exactly one unit.
        m_pixelSize = 1f / p_map.tilewidth;
        name = string.Format("Tile[{0}]", p_gid);

        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer)
        {
            spriteRenderer.sprite = Resources.Load<Sprite>(string.Format("Tiles/{0}/{1}", p_map.name, p_gid));
        }

        applyFlags(transform, p_flags);
        applyCollision(p_map, p_map.getTileCollisionInfo(p_gid), GetComponent<BoxCollider2D>());
    }

    public virtual void initialize(TiledMap p_map, TiledObject p_object)
    {
        m_map = p_map;
        m_tiledObject = p_object;
        m_properties = p_object.customProperties;
        m_pixelSize = 1f / p_map.tilewidth;

        if (!string.IsNullOrEmpty(p_object.name))
        {
            name = p_object.name;
        }
    }

    public static void applyFlags(Transform p_transform, uint p_flags)
    {
        Vector3 scale = p_transform.localScale;
        // Works from the magnitude of the current scale, so repeated calls never compound: a scale
        // of (-2, 1) with no flags becomes (2, 1).
        scale.x = (p_flags & FLIPPED_HORIZONTALLY) != 0 ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        scale.y = (p_flags & FLIPPED_VERTICALLY) != 0 ? -Mathf.Abs(scale.y) : Mathf.Abs(scale.y);
        p_transform.localScale = scale;
    }

    // boxes are in pixels from the tile's top left corner; the tile is centred on its object
    public static void applyCollision(TiledMap p_map, TiledCollisionInfo p_collision, BoxCollider2D p_collider)
    {
        if (p_collider == null)
        {
            return;
        }

        if (p_collision == null || p_collision.boxes.Count == 0)
        {
            // A tile with no boxes keeps its collider component but has it turned off.
            p_collider.enabled = false;
            return;
        }

        float pixel = 1f / p_map.tilewidth;
        Rect box = p_collision.boxes[0];
        p_collider.enabled = true;
        // Only the first box is used. With 16x16 tiles and an 8x8 box at x 4, y 0, the size is
        // (0.5, 0.5) and the offset is ((4+4-8)/16, (8-0-4)/16) = (0, 0.25); y is flipped because
        // Tiled counts downward.
        p_collider.size = new Vector2(box.width, box.height) * pixel;
        p_collider.offset = new Vector2(box.x + box.width * 0.5f - p_map.tilewidth * 0.5f,
                                        p_map.tileheight * 0.5f - box.y - box.height * 0.5f) * pixel;
    }
}
