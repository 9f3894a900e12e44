// Stand-in for UnityEngine's 2D colliders (Unity engine): Collider2D, BoxCollider2D, CircleCollider2D.
// Shapes are placed in the world through the transform (position, rotation, scale) plus the offset;
// a box is tested as its world-space bounding box. Physics2D finds overlaps and ray hits with them.

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        static Collider2D() { Physics2D.Hook(); }

        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody { get { return gameObject ? GetComponentInParent<Rigidbody2D>() : null; } }

        internal Vector2 WorldPoint(Vector2 local) { return (Vector2)transform.TransformPoint(new Vector3(local.x, local.y, 0f)); }

        // World-space bounding box of the shape.
        internal abstract void GetBox(out Vector2 min, out Vector2 max);

        // Circle shapes answer with their world center and radius; boxes return false.
        internal virtual bool GetCircle(out Vector2 center, out float radius) { center = Vector2.zero; radius = 0f; return false; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override void GetBox(out Vector2 min, out Vector2 max)
        {
            Vector2 h = size * 0.5f;
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < 4; i++)
            {
                Vector2 p = WorldPoint(offset + new Vector2((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y));
                min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool GetCircle(out Vector2 center, out float r)
        {
            center = WorldPoint(offset);
            float sx = (WorldPoint(offset + Vector2.right) - center).magnitude;
            float sy = (WorldPoint(offset + Vector2.up) - center).magnitude;
            r = radius * Mathf.Max(sx, sy);
            return true;
        }

        internal override void GetBox(out Vector2 min, out Vector2 max)
        {
            Vector2 c; float r;
            GetCircle(out c, out r);
            min = c - new Vector2(r, r);
            max = c + new Vector2(r, r);
        }
    }
}
