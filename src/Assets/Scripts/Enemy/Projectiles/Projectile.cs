/*
 * Base class for shot entities. shootDefault stores a speed and direction and mirrors the sprite
 * to face that direction. shootToTarget stores a speed and a target point, and subclasses read
 * these protected fields in their own update to move. initialize marks the object as a projectile
 * only when it has a hit box. Dying from damage with the id "flashlight" spawns a clash effect
 * first.
 */
using UnityEngine;

public class Projectile : Entity
{
    protected Vector2 m_defaultDirection;
    protected float m_defaultSpeed;
    protected Vector2 m_target;

    protected bool _isProjectile;
    public override EntityType EntityType => EntityType.PROJECTILE;

    public override bool isProjectile 
    {
        get { return _isProjectile; }
    }

    public override void initialize()
    {
        base.initialize();
        if (m_hitBox)
        {
            _isProjectile = true;
            // The hit box is enabled only when the game state's flashlightsDestroyProjectiles
            // setting is on.
            m_hitBox.active = m_gameController.gameState.flashlightsDestroyProjectiles;
        }
        else
        {
            _isProjectile = false;
        }
    }

    public virtual void shootDefault(float p_speed, Vector2 p_direction, bool flipX = false, bool flipY = false)
    {
        m_defaultSpeed = p_speed;
        m_defaultDirection = p_direction;

        // Horizontal mirroring happens only when the direction has an x part. A direction exactly
        // equal to Vector2.right gives scaleX -1, or 1 with flipX. Any other direction with x,
        // e.g. (-1,0) or (1,0.5), gets the opposite sign.
        if (Mathf.Abs(m_defaultDirection.x) > 0)
        {
            if (flipX)
            {
                scaleX = m_defaultDirection.Equals(Vector2.right) ? 1 : -1;
            }
            else
            {
                scaleX = m_defaultDirection.Equals(Vector2.right) ? -1 : 1;
            }
        }

        if (flipY)
        {
            // With flipY, an upward direction (y > 0) mirrors vertically, and y of 0 or below
            // keeps scaleY at 1.
            scaleY = m_defaultDirection.y > 0 ? -1 : 1;
        }
    }

    /// <summary>
    /// Does nothing here, so any behaviour comes from overrides.
    /// </summary>
    public virtual void shootBody(float p_force, Vector2 p_direction)
    { }

    public virtual void shootToTarget(float p_speed, Vector2 p_target)
    {
        m_defaultSpeed = p_speed;
        m_target = p_target;
    }

    public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
    {
        // Null and empty ids are checked first, so deaths without damage info or an id skip the
        // effect.
        if (p_damageInfo != null && !string.IsNullOrEmpty(p_damageInfo.id) && p_damageInfo.id.Equals("flashlight"))
        {
            Transform clashEffect = m_gameController.currentRoom.Spawn("ClashEffect");
            clashEffect.position = position;
        }
        
        base.OnDeath(p_damageInfo, p_entity);
    }
}
