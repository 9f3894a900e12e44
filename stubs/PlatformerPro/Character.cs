// Stand-in for PlatformerPro's Character (Platformer PRO): a plain 2D character controller. Each frame (on
// simulated time) it asks its movements (the Movement components below it) to set the velocity from its Input:
// a SpecialMovement that wants the move, else the ground movement at DefaultGroundMovementIndex while grounded
// (jump button DOWN: jump; vertical axis down: drop through the floor when there is another below), else the air
// movement. Gravity pulls it down; it stands on and is stopped by the non-trigger colliders of
// geometryLayerMask (floors are one-way: it lands only on a top surface it comes down onto). The transform's
// position is the character's feet. It reports the movement's AnimationState.
using UnityEngine;

namespace PlatformerPro
{
    public class Character : MonoBehaviour
    {
        public Input input;
        public float gravity = -25f;
        public float halfWidth = 0.125f;
        public float sideCheckHeight = 0.25f;
        public int geometryLayerMask = Physics2D.DefaultRaycastLayers;

        const float Skin = 0.05f;

        Movement[] m_movements;
        bool m_initialised;
        internal Vector2 m_velocity;
        Vector2 m_previousVelocity;
        bool m_grounded;
        Collider2D m_ground;
        Collider2D m_passingThrough;

        public Movement[] Movements
        {
            get
            {
                if (m_movements == null) m_movements = GetComponentsInChildren<Movement>();
                return m_movements;
            }
        }

        public int DefaultGroundMovementIndex { get; set; }
        public AnimationState AnimationState { get; private set; }
        public int LastFacedDirection { get; internal set; } = 1;
        public Vector2 Velocity { get { return m_velocity; } }
        public Vector2 PreviousVelocity { get { return m_previousVelocity; } }
        public bool Grounded { get { return m_grounded; } }

        internal int InputX { get { return input != null ? input.HorizontalAxisDigital : 0; } }

        public void SetVelocityX(float x) { m_velocity.x = x; }

        protected void Update()
        {
            if (!m_initialised)
            {
                m_initialised = true;
                if (input == null) input = GetComponentInChildren<Input>();
                foreach (var m in Movements) m.Init(this);
                Vector2 start = transform.position;
                Land(FindGround(start, Skin), start);
            }

            float dt = TimeManager.FrameTime;
            if (dt <= 0f) return;
            m_previousVelocity = m_velocity;

            Movement active = null;
            foreach (var m in Movements)
            {
                var special = m as SpecialMovement;
                if (special != null && special.enabled && special.WantsSpecialMove()) { active = special; break; }
            }

            AirMovement_Digital air = Find<AirMovement_Digital>();
            if (active == null && m_grounded && input != null)
            {
                if (input.JumpButton == ButtonState.DOWN && air != null)
                {
                    LeaveGround();
                    air.Jump();
                }
                else if (input.VerticalAxisDigital < 0 && HasGroundBelow())
                {
                    m_passingThrough = m_ground;
                    LeaveGround();
                }
            }

            if (active == null) active = m_grounded ? GroundMovementNow() : (Movement)air;
            if (active != null) active.DoMove();
            if (!m_grounded) m_velocity.y += gravity * dt;

            Vector2 pos = transform.position;
            pos = MoveX(pos, dt);
            pos = MoveY(pos, dt);
            transform.position = new Vector3(pos.x, pos.y, transform.position.z);

            if (m_velocity.x > 0f) LastFacedDirection = 1;
            else if (m_velocity.x < 0f) LastFacedDirection = -1;
            if (active == air && m_grounded) active = GroundMovementNow(); // landed this frame: on the ground now
            AnimationState = active != null ? active.AnimationState : AnimationState.IDLE;
        }

        T Find<T>() where T : Movement
        {
            foreach (var m in Movements) if (m is T && m.enabled) return (T)m;
            return null;
        }

        Movement GroundMovementNow()
        {
            var ms = Movements;
            int i = DefaultGroundMovementIndex;
            if (i >= 0 && i < ms.Length && ms[i] is GroundMovement && ms[i].enabled) return ms[i];
            return Find<GroundMovement>();
        }

        Vector2 MoveX(Vector2 pos, float dt)
        {
            float dx = m_velocity.x * dt;
            if (dx == 0f) return pos;
            float dir = dx > 0f ? 1f : -1f;
            RaycastHit2D hit = Nearest(pos + Vector2.up * sideCheckHeight, new Vector2(dir, 0f), Mathf.Abs(dx) + halfWidth, float.PositiveInfinity);
            if (hit.collider != null && hit.collider != m_ground && hit.distance > 0f)
            {
                pos.x = hit.point.x - dir * halfWidth;
                m_velocity.x = 0f;
                return pos;
            }
            pos.x += dx;
            return pos;
        }

        Vector2 MoveY(Vector2 pos, float dt)
        {
            if (m_grounded)
            {
                RaycastHit2D under = FindGround(pos, Skin);
                if (under.collider != null) { pos.y = under.point.y; return pos; }
                LeaveGround();
                return pos;
            }
            float dy = m_velocity.y * dt;
            if (dy <= 0f)
            {
                RaycastHit2D hit = FindGround(pos, -dy);
                if (hit.collider != null)
                {
                    pos.y = hit.point.y;
                    Land(hit, pos);
                    return pos;
                }
            }
            pos.y += dy;
            return pos;
        }

        // The nearest top surface at most `distance` below the feet (or just above them, within the skin).
        RaycastHit2D FindGround(Vector2 feet, float distance)
        {
            return Nearest(feet + Vector2.up * Skin, Vector2.down, distance + Skin, feet.y + Skin);
        }

        bool HasGroundBelow()
        {
            Vector2 from = (Vector2)transform.position + Vector2.down * Skin;
            foreach (var hit in Physics2D.RaycastAll(from, Vector2.down, 50f, geometryLayerMask))
                if (IsGeometry(hit.collider) && hit.collider != m_ground) return true;
            return false;
        }

        RaycastHit2D Nearest(Vector2 origin, Vector2 direction, float distance, float maxY)
        {
            RaycastHit2D best = default(RaycastHit2D);
            foreach (var hit in Physics2D.RaycastAll(origin, direction, distance, geometryLayerMask))
            {
                if (!IsGeometry(hit.collider) || hit.collider == m_passingThrough || hit.point.y > maxY) continue;
                if (best.collider == null || hit.distance < best.distance) best = hit;
            }
            return best;
        }

        bool IsGeometry(Collider2D c)
        {
            if (c == null || c.isTrigger) return false;
            for (Transform t = c.transform; t != null; t = t.parent)
                if (t == transform) return false;
            return true;
        }

        void Land(RaycastHit2D hit, Vector2 pos)
        {
            if (hit.collider == null) return;
            m_grounded = true;
            m_ground = hit.collider;
            m_passingThrough = null;
            m_velocity.y = 0f;
            var air = Find<AirMovement_Digital>();
            if (air != null) air.Landed();
            var platform = m_ground.GetComponent<Platform>();
            if (platform != null) platform.CharacterStanding(true);
        }

        void LeaveGround()
        {
            if (m_ground != null)
            {
                var platform = m_ground.GetComponent<Platform>();
                if (platform != null) platform.CharacterStanding(false);
            }
            m_grounded = false;
            m_ground = null;
        }
    }
}
