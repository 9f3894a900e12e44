/*
 * Ghost companion with a timed swoop. While following, it tries every 3 seconds to pick a random
 * enemy, dives at it with the damager on, then flies back to its follow point. moveTo steers all
 * three moving states and reports arrival; SPAWN and DESPAWN have no case, so it stays still then.
 */
using UnityEngine;

public class TalvanixFamiliar : Familiar
{
    public enum State
    {
        SPAWN,
        FOLLOW,
        SWOOP,
        RETURN,
        DESPAWN,
    }

    public const float OFFSET_X = 0.4f;
    public const float OFFSET_Y = 0.6f;
    public const float FOLLOW_SPEED = 4f;
    public const float SWOOP_SPEED = 6f;
    public const float ATTACK_DELAY = 3f;

    State m_state;
    float m_attackTimer;
    Entity m_target;

    /// <summary>
    /// Trails behind and above the player, on the side opposite its facing.
    /// </summary>
    Vector2 followPoint
    {
        get { return m_player.position + new Vector2(-OFFSET_X * m_player.facingDireciton, OFFSET_Y); }
    }

    public override void initialize()
    {
        base.initialize();
        m_damager.active = false;
        m_state = State.FOLLOW;
        m_attackTimer = 0f;
        m_target = null;
    }

    public override void spawn()
    {
        m_state = State.SPAWN;
        AudioController.Play("Spawn-Ghost");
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

        switch (m_state)
        {
            case State.FOLLOW:
                moveTo(followPoint, FOLLOW_SPEED, p_deltaTime);
                m_attackTimer += p_deltaTime;
                if (m_attackTimer >= ATTACK_DELAY)
                {
                    // The timer restarts even when no enemy is found, so the next try is a full
                    // delay later.
                    m_attackTimer = 0f;
                    m_target = getRandomEnemy();
                    if (m_target != null)
                    {
                        m_state = State.SWOOP;
                        m_damager.active = true;
                        animator.Play("attack");
                    }
                }
                break;
            case State.SWOOP:
                // Short-circuiting calls moveTo only for a live target; a lost target, or arrival
                // within 0.01, ends the swoop.
                if (m_target == null || !m_target.active || moveTo(m_target.position, SWOOP_SPEED, p_deltaTime))
                {
                    m_state = State.RETURN;
                    m_damager.active = false;
                    animator.Play("idle");
                }
                break;
            case State.RETURN:
                if (moveTo(followPoint, SWOOP_SPEED, p_deltaTime))
                {
                    m_state = State.FOLLOW;
                }
                break;
        }
    }

    bool moveTo(Vector2 p_target, float p_speed, float p_deltaTime)
    {
        if (Mathf.Abs(p_target.x - position.x) > 0.01f)
        {
            scaleX = p_target.x > position.x ? 1 : -1;
        }
        position = Vector2.MoveTowards(position, p_target, p_speed * p_deltaTime);
        // Arrival uses the same 0.01 threshold as the flip dead zone.
        return Vector2.Distance(position, p_target) < 0.01f;
    }
}
