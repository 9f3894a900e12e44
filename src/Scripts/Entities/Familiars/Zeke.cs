/*
 * Companion that bounces diagonally around the room once spawned, with its damager on until
 * despawn. It reflects off side walls at x = ±2.3125 and off the floor-0 and floor-4 heights.
 */
using UnityEngine;

public class Zeke : Familiar
{
    public const float WALL_X = 2.3125f;
    public const float SPEED = 1.5f;
    public const int TOP_FLOOR = 4;

    Vector2 m_direction;
    bool m_flying;

    public override void initialize()
    {
        base.initialize();
        m_flying = false;
        m_damager.active = false;
        // Picks one of four diagonals; normalizing gives each axis about 0.707, so it covers 1.5
        // units a second overall.
        m_direction = new Vector2(Random.value > 0.5f ? 1 : -1, Random.value > 0.5f ? 1 : -1).normalized;
    }

    public override void spawn()
    {
        animator.Play("spawn", () =>
        {
            m_flying = true;
            m_damager.active = true;
            animator.Play("idle");
        });
    }

    public override void despawn()
    {
        m_flying = false;
        base.despawn();
    }

    public override void update(float p_deltaTime)
    {
        base.update(p_deltaTime);
        if (!m_flying)
        {
            return;
        }

        Vector2 l_position = position + m_direction * SPEED * p_deltaTime;
        float l_bottom = m_gameController.currentRoom.getFloorYPos(0);
        float l_top = m_gameController.currentRoom.getFloorYPos(TOP_FLOOR);
        // An overshoot is clamped back to the bound while that axis flips, so the position stays
        // inside the box.
        if (l_position.x < -WALL_X || l_position.x > WALL_X)
        {
            m_direction.x = -m_direction.x;
            l_position.x = Mathf.Clamp(l_position.x, -WALL_X, WALL_X);
        }
        if (l_position.y < l_bottom || l_position.y > l_top)
        {
            m_direction.y = -m_direction.y;
            l_position.y = Mathf.Clamp(l_position.y, l_bottom, l_top);
        }
        scaleX = m_direction.x > 0 ? 1 : -1;
        position = l_position;
    }
}
