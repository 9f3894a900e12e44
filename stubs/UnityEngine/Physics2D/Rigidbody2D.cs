// Stand-in for UnityEngine's Rigidbody2D (Unity engine): each physics step a simulated body moves its
// object by its velocity; a dynamic one also takes gravity (times gravityScale) and the forces added, slowed by its drag.
// There is no collision response: bodies pass through colliders (overlaps only raise the callbacks).

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        static Rigidbody2D() { Physics2D.Hook(); }

        public Vector2 velocity;
        public float gravityScale = 1f;
        public float drag;
        public RigidbodyType2D bodyType;
        Vector2 m_force;

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += force; // mass 1
            else m_force += force;
        }

        internal void Step(float dt)
        {
            if (bodyType == RigidbodyType2D.Static) { m_force = Vector2.zero; return; }
            if (bodyType == RigidbodyType2D.Dynamic)
                velocity = (velocity + (Physics2D.gravity * gravityScale + m_force) * dt) / (1f + drag * dt);
            m_force = Vector2.zero;
            transform.position += (Vector3)(velocity * dt);
        }
    }
}
