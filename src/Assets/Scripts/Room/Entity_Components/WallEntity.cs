/*
 * Wall that, on initialize, caches its box collider and that collider's four world-space corners,
 * and exposes them with edge values derived from the corners.
 */
using UnityEngine;

public class WallEntity : Entity
{
    private BoxCollider2D m_collider;
    private Vector2 m_topLeft;
    private Vector2 m_topRight;
    private Vector2 m_bottomLeft;
    private Vector2 m_bottomRight;

    public BoxCollider2D collider2D
    {
        get { return m_collider; }
    }
    public Vector2 topLeft
    {
        get { return m_topLeft; }
    }
    public Vector2 topRight
    {
        get { return m_topRight; }
    }
    public Vector2 bottomLeft
    {
        get { return m_bottomLeft; }
    }
    public Vector2 bottomRight
    {
        get { return m_bottomRight; }
    }

    /// <summary>
    /// Edges come from the cached corners, so they reflect the transform at initialize time.
    /// </summary>
    public float top
    {
        get { return topRight.y; }
    }

    public float bottom
    {
        get { return bottomRight.y; }
    }

    public float right
    {
        get { return topRight.x; }
    }

    public float left
    {
        get { return topLeft.x; }
    }

    public override void initialize()
    {
        base.initialize();
        // A BoxCollider2D must be on the same object, because calculateSides reads it without a
        // check.
        m_collider = GetComponent<BoxCollider2D>();
        calculateSides();
    }

    /// <summary>
    /// The corners are half the size either side of the offset, then transformed to world space.
    /// Offset (0,1) with size (1,4) gives local top 3 and bottom -1.
    /// </summary>
    private void calculateSides()
    {
        float sizeX = m_collider.size.x;
        float sizeY = m_collider.size.y;
        float offX = m_collider.offset.x;
        float offY = m_collider.offset.y;

        float top = (offY + sizeY / 2);
        float bottom = (offY - sizeY / 2);
        float left = offX - (sizeX / 2);
        float right = offX + (sizeX / 2);
        m_topLeft = transform.TransformPoint(new Vector3(left, top));
        m_topRight = transform.TransformPoint(new Vector3(right, top));
        m_bottomLeft = transform.TransformPoint(new Vector3(left, bottom));
        m_bottomRight = transform.TransformPoint(new Vector3(right, bottom));
    }
}
