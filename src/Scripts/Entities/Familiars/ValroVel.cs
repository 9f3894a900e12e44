/*
 * Ground-bound companion that walks to a spot behind the player on the player's floor and slashes
 * enemies close by on its own level. m_ready waits for the spawn animation to end, and m_attacking
 * freezes update until the attack animation's callback clears it.
 */
using UnityEngine;

public class ValroVel : Familiar
{
    public const float OFFSET_X = 0.5f;
    public const float SPEED = 3.5f;
    public const float REACH = 0.6f;
    public const float FLOOR_TOLERANCE = 0.25f;

    bool m_ready;
    bool m_attacking;

    public override void initialize()
    {
        base.initialize();
        m_ready = false;
        m_attacking = false;
        m_damager.active = false;
    }

    public override void spawn()
    {
        m_ready = false;
        animator.Play("spawn", () =>
        {
            m_ready = true;
            animator.Play("idle");
        });
    }

    public override void despawn()
    {
        m_ready = false;
        m_attacking = false;
        base.despawn();
    }

    public override void update(float p_deltaTime)
    {
        base.update(p_deltaTime);
        if (!m_ready || m_attacking)
        {
            return;
        }

        // A new random enemy is drawn each frame, so with several enemies a nearby one may be
        // missed on a given frame.
        Entity l_enemy = getRandomEnemy();
        // Same level means within 0.25 vertically; the reach is 0.6 horizontally.
        if (l_enemy != null && Mathf.Abs(l_enemy.position.y - position.y) < FLOOR_TOLERANCE &&
            Mathf.Abs(l_enemy.position.x - position.x) <= REACH)
        {
            slash(l_enemy.position.x > position.x ? 1 : -1);
            return;
        }

        float l_floorY = m_gameController.currentRoom.getFloorYPos(m_player.getFloor());
        Vector2 l_goal = new Vector2(m_player.position.x - OFFSET_X * m_player.facingDireciton, l_floorY);
        bool l_moving = Vector2.Distance(l_goal, position) > 0.05f;
        if (l_moving)
        {
            scaleX = l_goal.x > position.x ? 1 : -1;
            position = Vector2.MoveTowards(position, l_goal, SPEED * p_deltaTime);
        }
        string l_animation = l_moving ? "run" : "idle";
        // Playing only on a change keeps run and idle from restarting each frame.
        if (!animator.CurrentAnimationName.Equals(l_animation))
        {
            animator.Play(l_animation);
        }
    }

    void slash(int p_direction)
    {
        m_attacking = true;
        scaleX = p_direction;
        m_damager.active = true;
        animator.Play("attack", () =>
        {
            m_damager.active = false;
            m_attacking = false;
            animator.Play("idle");
        });
    }
}
