/*
 * Firefly companion that, once its spawn animation ends, chases a random enemy with its damager
 * on, or otherwise hovers behind the player. After it deals damage the target is cleared so the
 * next update picks a new one. In treasure rooms it gets no target.
 */
using UnityEngine;

public class FireflyFamiliar : Familiar
{
    public const float MOLLI_OFFSET_X = 0.5f;
    public const float MOLLI_OFFSET_Y = 0.5f;
    public const float SPEED = 2f;

    bool m_spawned;
    Entity m_target;

    public override void initialize()
    {
        base.initialize();
        m_spawned = false;
        m_target = null;
        m_damager.active = false;
    }

    public Vector2 getPositionNextToMolli()
    {
        // Behind the player: a player at (1, 0) facing 1 gives the point (0.5, 0.5).
        return new Vector2(m_player.position.x - MOLLI_OFFSET_X * m_player.facingDireciton, m_player.position.y + MOLLI_OFFSET_Y);
    }

    public override void spawn()
    {
        m_spawned = false;
        animator.Play("spawn", () =>
        {
            m_spawned = true;
            animator.Play("idle");
        });
    }

    public override void despawn()
    {
        m_spawned = false;
        base.despawn();
    }

    public override void update(float p_deltaTime)
    {
        base.update(p_deltaTime);
        if (!m_spawned)
        {
            return;
        }

        if (m_target == null || !m_target.active)
        {
            m_target = m_gameController.currentRoom is TreasureRoom ? null : getRandomEnemy();
        }

        Vector2 l_goal = m_target != null ? m_target.position : getPositionNextToMolli();
        m_damager.active = m_target != null;
        // The 0.01 dead zone stops the sprite from flipping when it sits level with its goal.
        if (Mathf.Abs(l_goal.x - position.x) > 0.01f)
        {
            scaleX = l_goal.x > position.x ? 1 : -1;
        }
        position = Vector2.MoveTowards(position, l_goal, SPEED * p_deltaTime);
    }

    public override void OnDidDamage(HitBox p_hitBox)
    {
        m_target = null;
    }
}
