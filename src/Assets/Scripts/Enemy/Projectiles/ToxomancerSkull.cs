/*
 * Skull aimed with shootToTarget. Each update moves it toward the stored target at the default
 * speed, and it explodes on arrival or on dealing damage. Exploding disables it, plays an
 * animation ending in destroy, and spawns a poison gloop placed facing up or down. An assigned
 * floor segment stops blinking on destroy.
 */
using UnityEngine;

public class ToxomancerSkull : Projectile
{
    public LayerMask m_collisionLayer;
    public PoisonGloop m_poisonGloop;
    
    private Vector2 m_direction;
    private FloorSegmentEntity m_segment;
    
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
            position = Vector2.MoveTowards(position, m_target, m_defaultSpeed * p_deltaTime);
            // Arrival means an essentially exact match, which MoveTowards reaches because it never
            // overshoots the target.
            if (Vector2.Distance(position, m_target) <= float.Epsilon)
            {
                explode();
            }
        }
    }

    public void setFloorTile(FloorSegmentEntity p_segment)
    {
        m_segment = p_segment;
    }
    
    public void explode()
    {
        active = false;
        m_damager.active = false;
        m_animator.Play("explode", destroy);
        
        // The gloop spawns at the skull's current position, whether it arrived or hit something on
        // the way.
        PoisonGloop gloop = m_gameController.currentRoom.Spawn<PoisonGloop>(EntityType.UNDEFINED, m_poisonGloop.name, true, true);
        gloop.initialize();
        gloop.position = position;
        gloop.place(m_direction);
    }

    public override void shootToTarget(float p_speed, Vector2 p_target)
    {
        base.shootToTarget(p_speed, p_target);

        // Uses the position at the moment of the call, so the skull must already be placed when it
        // is aimed. A target level with it counts as down.
        m_direction = m_target.y > position.y ? Vector2.up : Vector2.down;
    }

    public override void OnDidDamage(HitBox p_hitBox)
    {
        explode();
    }

    public override void destroy()
    {
        if (m_segment)
        {
            m_segment.stopBlink();
        }
        
        base.destroy();
    }
}
