/*
 * A timed surface effect. place orients it and arms it as a damager, update counts up to
 * m_dissipateTime, and explode disarms it and destroys it, after the dissipate animation if there
 * is an animator or at once otherwise. place and initialize both reset the timer and flags, so an
 * instance can be placed again.
 */
using UnityEngine;

public class TileEffect : Entity
{
    public float m_dissipateTime = 3f;

    protected float m_timer;
    protected bool m_dissipating;

    public override void initialize()
    {
        base.initialize();
        m_timer = 0f;
        m_dissipating = false;
    }

    // p_direction: from the effect onto the surface it lies on (Vector2.down for a floor).
    public virtual void place(Vector2 p_direction)
    {
        // Turns the effect so its bottom faces the surface: down gives -90+90 = 0°, right gives
        // 90°, up gives 180° and left gives 270°.
        rotation = Mathf.Atan2(p_direction.y, p_direction.x) * Mathf.Rad2Deg + 90f;
        m_timer = 0f;
        m_dissipating = false;
        setDamager(true);

        if (m_animator)
        {
            m_animator.Play("spawn", () => m_animator.Play("idle"));
        }
    }

    public override void update(float p_deltaTime)
    {
        base.update(p_deltaTime);

        if (m_dissipating)
        {
            return;
        }

        m_timer += p_deltaTime;
        if (m_timer >= m_dissipateTime)
        {
            explode();
        }
    }

    public virtual void explode()
    {
        if (m_dissipating)
        {
            return;
        }

        m_dissipating = true;
        setDamager(false);

        if (m_animator)
        {
            m_animator.Play("dissipate", destroy);
        }
        else
        {
            destroy();
        }
    }

    protected override void createShadow()
    {
    }
}
