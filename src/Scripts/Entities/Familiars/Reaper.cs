/*
 * Reaper companion that trails behind the player. While following, it steers toward a random enemy
 * within reach and swings when close and off cooldown. The state field gates update: spawning,
 * swinging and despawning stop all movement, and the attack animation's callback returns it to
 * following.
 */
using UnityEngine;

public class Reaper : Familiar
{
    public enum State
    {
        SPAWN,
        FOLLOW,
        SWING,
        DESPAWN,
    }

    public const float OFFSET_X = 0.6f;
    public const float OFFSET_Y = 0.5f;
    public const float FOLLOW_SPEED = 3f;
    public const float REACH = 1.25f;
    public const float SWING_COOLDOWN = 1.5f;

    State m_state;
    float m_cooldown;
    Entity m_target;

    public Vector2 getPlayerOffsetPoint()
    {
        return m_player.position + new Vector2(-OFFSET_X * m_player.facingDireciton, OFFSET_Y);
    }

    public override void initialize()
    {
        base.initialize();
        m_damager.active = false;
        m_state = State.FOLLOW;
        m_cooldown = 0f;
    }

    public override void spawn()
    {
        m_state = State.SPAWN;
        animator.Play("spawn", () =>
        {
            m_state = State.FOLLOW;
            animator.Play("idle");
        });
    }

    public override void despawn()
    {
        m_state = State.DESPAWN;
        base.despawn();
    }

    public override void update(float p_deltaTime)
    {
        base.update(p_deltaTime);
        if (m_state != State.FOLLOW)
        {
            return;
        }

        Vector2 l_goal = getPlayerOffsetPoint();
        m_cooldown -= p_deltaTime;
        // The random pick may be out of reach; it then keeps following the player and tries again
        // on the next frame.
        if (m_target == null || !m_target.active || Vector2.Distance(m_target.position, position) > REACH)
        {
            m_target = getRandomEnemy();
        }
        // It approaches enemies within 1.25 units and swings inside 0.625; the cooldown keeps
        // counting down while it follows.
        if (m_cooldown <= 0f && m_target != null && Vector2.Distance(m_target.position, position) <= REACH)
        {
            l_goal = m_target.position;
            if (Vector2.Distance(l_goal, position) <= REACH * 0.5f)
            {
                swing();
            }
        }

        if (Mathf.Abs(l_goal.x - position.x) > 0.01f)
        {
            scaleX = l_goal.x > position.x ? 1 : -1;
        }
        position = Vector2.MoveTowards(position, l_goal, FOLLOW_SPEED * p_deltaTime);
    }

    void swing()
    {
        m_state = State.SWING;
        m_damager.active = true;
        AudioController.Play("UI-Whoosh");
        animator.Play("attack", () =>
        {
            m_damager.active = false;
            // The cooldown starts after the animation, so swings are at least 1.5 seconds apart
            // plus the attack length.
            m_cooldown = SWING_COOLDOWN;
            m_state = State.FOLLOW;
            animator.Play("idle");
        });
    }
}
