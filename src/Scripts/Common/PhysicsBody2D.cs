/*
 * Minimal gravity body that is moved by hand: update, which Unity does not call by itself, applies
 * gravity over GameTime.delta, sweeps the move against walls and, when falling, floors, clamps x
 * to the room bounds and writes the position. Controller.collisionInfo.below is true only after an
 * update that landed.
 */
using UnityEngine;

public class PhysicsBody2D : MonoBehaviour
{
    public struct CollisionInfo
    {
        public bool below;
    }

    public class Controller2D
    {
        public CollisionInfo collisionInfo;
    }

    public float m_gravity = -20f;
    public LayerMask m_collisionMask = Physics2D.DefaultRaycastLayers;

    [HideInInspector]
    public bool active;

    private Vector2 m_velocity;
    private Controller2D m_controller = new Controller2D();

    public Controller2D Controller { get { return m_controller; } }

    public void SetVelocity(Vector2 p_velocity)
    {
        m_velocity = p_velocity;
    }

    public void update()
    {
        if (!active)
        {
            return;
        }

        float delta = GameTime.delta;
        Rigidbody2D rigidbody = GetComponent<Rigidbody2D>();
        // Gravity scales by an attached Rigidbody2D's gravityScale, or by 1; e.g. -20 over a 0.02
        // s step adds -0.4 to the vertical speed.
        m_velocity.y += m_gravity * (rigidbody ? rigidbody.gravityScale : 1f) * delta;
        Vector2 move = m_velocity * delta;
        Vector2 position = transform.position;
        CollisionInfo info = new CollisionInfo();

        // A wall within this step's reach cuts the move short at the hit point and zeroes
        // horizontal speed; the room clamp below applies in either case.
        if (move.x != 0f && hit(position, new Vector2(Mathf.Sign(move.x), 0f), Mathf.Abs(move.x), out float wallX))
        {
            move.x = wallX - position.x;
            m_velocity.x = 0f;
        }
        position.x = Mathf.Clamp(position.x + move.x, Room.MIN_X, Room.MAX_X);

        // Only falling is checked, so a rising body passes through everything; landing snaps the
        // body to the floor and zeroes both speed components.
        if (move.y < 0f && hit(position, Vector2.down, -move.y, out float floorY))
        {
            move.y = floorY - position.y;
            m_velocity = Vector2.zero;
            info.below = true;
        }
        position.y += move.y;

        transform.position = new Vector3(position.x, position.y, transform.position.z);
        m_controller.collisionInfo = info;
    }

    bool hit(Vector2 p_origin, Vector2 p_direction, float p_distance, out float p_at)
    {
        RaycastHit2D[] hits = Physics2D.RaycastAll(p_origin, p_direction, p_distance, m_collisionMask);
        for (int i = 0; i < hits.Length; i++)
        {
            Collider2D other = hits[i].collider;
            // Vertical casts accept only colliders under a FloorSegmentEntity and horizontal casts
            // only colliders under a WallEntity; other colliders in the mask are skipped.
            bool tile = p_direction.y != 0f ? other.GetComponentInParent<FloorSegmentEntity>() != null : other.GetComponentInParent<WallEntity>() != null;
            if (tile)
            {
                p_at = p_direction.y != 0f ? hits[i].point.y : hits[i].point.x;
                return true;
            }
        }
        p_at = 0f;
        return false;
    }
}
