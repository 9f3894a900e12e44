/*
 * Skull projectile that flies in a straight line set by shoot. Each update it looks ahead with a
 * raycast on its collision layer, and it explodes on contact or when it deals damage.
 */
using UnityEngine;

public class PyromancerSkull : Projectile
{
    public LayerMask m_collisionLayer;

    private float m_speed;
    private Vector2 m_direction;

    public override void initialize()
    {
        base.initialize();
       
        m_animator.Play("spawn", () =>
        {
            m_animator.Play("spin");
        });
    }

    public override void update(float p_deltaTime)
    {
        if (active)
        {
            // The ray covers only half of this frame's travel, e.g. speed 4 at deltaTime 0.5 casts
            // 1 unit while the skull moves 2.
            RaycastHit2D hit = Physics2D.Raycast(position, m_direction, m_speed * 0.5f * p_deltaTime, (int)m_collisionLayer);
            
            // A hit on its own transform is ignored, so the skull does not explode on itself.
            if (hit.transform != null && hit.transform != transform)
            {
                explode();
            }
            else
            {
                transform.Translate(m_speed * m_direction * p_deltaTime);
            }
        }
    }

    public void explode()
    {
        m_speed = 0f;
        active = false;
        m_damager.active = false;
        // The skull stays, frozen and harmless, until the damage animation ends and destroy runs.
        m_animator.Play("damage", destroy);
    }

    public void shoot(Vector2 p_direction, float p_speed)
    {
        m_speed = p_speed;
        m_direction = p_direction;
        scaleY = m_direction.y > 0 ? -1 : 1;
    }

    public override void OnDidDamage(HitBox p_hitBox)
    {
        explode();
    }
}
