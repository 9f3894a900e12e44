/*
 * Drives an entity that leaps at enemies: after its spawn or transform animation it thinks, which
 * picks a random enemy and then either jumps straight at it on the same floor or first runs to a
 * launch spot on its own floor. The jump follows an arc with the damager on only in the air; then
 * it lands, may make shock waves and idles a random time before thinking again, or just idles when
 * there is no enemy. The Goober's jump-from and jump-to spots carry the plan from think into the
 * run and jump states.
 */
using UnityEngine;

public class GooberState : EntityState
{
    public const float JUMP_HEIGHT = 0.75f;

    protected Goober m_goober;

    public GooberState(Goober p_goober) : base(p_goober)
    {
        m_goober = p_goober;
    }

    /// <summary>
    /// Leaves the facing alone when the target is within 0.01 horizontally, so a target straight
    /// above or below doesn't flip it.
    /// </summary>
    protected void face(float p_targetX)
    {
        if (Mathf.Abs(p_targetX - m_goober.position.x) > 0.01f)
        {
            m_goober.scaleX = p_targetX > m_goober.position.x ? 1 : -1;
        }
    }
}

public class GooberSpawnState : GooberState
{
    public GooberSpawnState(Goober p_goober) : base(p_goober) { }

    public override void enter()
    {
        m_goober.damager.active = false;
        string animation = m_goober.transformInsteadOfSpawn ? "transform" : "spawn";
        m_goober.animator.Play(animation, () => m_goober.changeState(Goober.State.THINK));
    }
}

public class GooberThinkState : GooberState
{
    public GooberThinkState(Goober p_goober) : base(p_goober) { }

    public override void enter()
    {
        Entity target = m_goober.getRandomEnemy();
        if (target == null)
        {
            m_goober.changeState(Goober.State.IDLE);
            return;
        }

        Room room = m_gameController.currentRoom;
        int floor = m_goober.getFloor();
        int targetFloor = room.getCurrentFloor(target.position.y);
        Vector2 to = new Vector2(target.position.x, room.getFloorYPos(targetFloor));
        m_goober.setJumpToSpot(to);

        if (targetFloor == floor)
        {
            m_goober.setJumpFromSpot(m_goober.position);
            m_goober.changeState(Goober.State.JUMP);
            return;
        }

        // The launch spot is on the mover's own floor, offset from the target's x toward x = 0:
        // e.g. a target at x = 2 gives 2 - offset and one at -2 gives -2 + offset; a larger target
        // floor index picks the HIGHER offset.
        float offset = targetFloor > floor ? Goober.HIGHER_FLOOR_FROM_X_OFFSET : Goober.LOWER_FLOOR_FROM_X_OFFSET;
        float side = to.x > 0 ? -1 : 1;
        m_goober.setJumpFromSpot(new Vector2(to.x + side * offset, room.getFloorYPos(floor)));
        m_goober.changeState(Goober.State.RUN_TO_JUMP_FROM_SPOT);
    }
}

public class GooberIdleState : GooberState
{
    float m_timer;

    public GooberIdleState(Goober p_goober) : base(p_goober) { }

    public override void enter()
    {
        m_timer = Random.Range(m_goober.minIdleDelay, m_goober.maxIdleDelay);
        m_goober.animator.Play("idle");
    }

    public override void update(float p_delta)
    {
        m_timer -= p_delta;
        if (m_timer <= 0f)
        {
            m_goober.changeState(Goober.State.THINK);
        }
    }
}

public class GooberRunToJumpFromSpot : GooberState
{
    public GooberRunToJumpFromSpot(Goober p_goober) : base(p_goober) { }

    public override void enter()
    {
        m_goober.animator.Play("run");
    }

    public override void update(float p_delta)
    {
        Vector2 spot = m_goober.m_jumpFromSpot;
        face(spot.x);
        m_goober.position = Vector2.MoveTowards(m_goober.position, spot, m_goober.runSpeed * p_delta);
        if (Vector2.Distance(m_goober.position, spot) < 0.01f)
        {
            m_goober.changeState(Goober.State.JUMP);
        }
    }
}

public class GooberJumpState : GooberState
{
    float m_time;
    float m_duration;
    bool m_landed;

    public GooberJumpState(Goober p_goober) : base(p_goober) { }

    public override void enter()
    {
        m_time = 0f;
        m_landed = false;
        // Longer jumps last longer: 0.4 s plus distance over twice the run speed, e.g. 3 units at
        // run speed 5 take 0.4 + 3 / 10 = 0.7 s.
        m_duration = 0.4f + Vector2.Distance(m_goober.m_jumpFromSpot, m_goober.m_jumpToSpot) / (m_goober.runSpeed * 2f);
        face(m_goober.m_jumpToSpot.x);
        m_goober.damager.active = true;
        m_goober.animator.Play("jump");
        AudioController.Play("Jump");
    }

    public override void update(float p_delta)
    {
        // Update keeps running while the land animation plays, so this stops the landing steps
        // from repeating every frame.
        if (m_landed)
        {
            return;
        }
        m_time += p_delta;
        float t = Mathf.Clamp01(m_time / m_duration);
        Vector2 from = m_goober.m_jumpFromSpot;
        Vector2 to = m_goober.m_jumpToSpot;
        // 4t(1 - t) is 0 at both ends and 1 at t = 0.5, so the arc peaks JUMP_HEIGHT above the
        // straight line; at t = 0.25 it is 0.75 of that height.
        m_goober.position = Vector2.Lerp(from, to, t) + Vector2.up * JUMP_HEIGHT * 4f * t * (1f - t);
        if (t >= 1f)
        {
            m_landed = true;
            m_goober.position = to;
            m_goober.damager.active = false;
            if (m_goober.useShockWaves)
            {
                m_goober.spawnShockWaves();
            }
            m_goober.animator.Play("land", () => m_goober.changeState(Goober.State.IDLE));
        }
    }

    /// <summary>
    /// Also turns the damager off if the jump is left before landing.
    /// </summary>
    public override void exit()
    {
        m_goober.damager.active = false;
    }
}

public class GooberDespawnState : GooberState
{
    public GooberDespawnState(Goober p_goober) : base(p_goober) { }

    public override void enter()
    {
        m_goober.damager.active = false;
        m_goober.animator.Play("despawn", () => m_goober.destroy());
    }
}

public class GooberTransformState : GooberState
{
    public GooberTransformState(Goober p_goober) : base(p_goober) { }

    public override void enter()
    {
        m_goober.damager.active = false;
        m_goober.animator.Play("transform", () =>
        {
            m_goober.isPhantom = true;
            m_goober.damager.team = Team.ENEMY;
            m_goober.changeState(Goober.State.THINK);
        });
    }
}
