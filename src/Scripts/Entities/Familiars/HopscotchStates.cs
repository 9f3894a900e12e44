/*
 * States for the Hopscotch familiar: spawn, then a cycle of charging on eaten souls, walking under
 * a random enemy, and a jump attack that leaves magma walls, before going back to charging or to
 * despawn. A higher lillipad charm level means fewer souls to charge and more walls per landing.
 */
using UnityEngine;

public class HopscotchState : EntityState
{
    protected Hopscotch m_hopscotch;

    public HopscotchState(Hopscotch p_hopscotch) : base(p_hopscotch)
    {
        m_hopscotch = p_hopscotch;
    }

    protected int level
    {
        // The level is at least 1, and it is 1 when no lillipad charm is set.
        get { return m_hopscotch.lillipadCharm != null ? Mathf.Max(1, m_hopscotch.lillipadCharm.level) : 1; }
    }

    protected void rest()
    {
        // Ends each attack cycle, going to DESPAWN instead of another charge when shouldDespawn is
        // set.
        m_hopscotch.changeState(m_hopscotch.shouldDespawn ? Hopscotch.State.DESPAWN : Hopscotch.State.CHARGING);
    }
}

public class HopscotchSpawnState : HopscotchState
{
    public HopscotchSpawnState(Hopscotch p_hopscotch) : base(p_hopscotch) { }

    public override void enter()
    {
        m_hopscotch.damager.active = false;
        m_hopscotch.animator.Play("spawn", rest);
    }
}

public class HopscotchChargingState : HopscotchState
{
    public const int SOULS_TO_CHARGE = 12;

    int m_souls;

    public HopscotchChargingState(Hopscotch p_hopscotch) : base(p_hopscotch) { }

    public override void enter()
    {
        // The soul count restarts on every entry to charging.
        m_souls = 0;
        m_hopscotch.animator.Play("idle");
    }

    public void eatSoul(int p_soulValue)
    {
        m_souls += p_soulValue;
        m_hopscotch.animator.Play("eat", () => m_hopscotch.animator.Play("idle"));
        // Integer division: level 1 needs 12 souls, level 2 needs 6, level 3 needs 4 and level 5
        // needs 2. Above level 12 the threshold is 0.
        if (m_souls >= SOULS_TO_CHARGE / level)
        {
            m_hopscotch.changeState(Hopscotch.State.MOVE_TO_JUMP_LOCATION);
        }
    }
}

public class HopscotchMoveToJumpLocationState : HopscotchState
{
    public const float SPEED = 2f;

    Vector2 m_spot;

    public HopscotchMoveToJumpLocationState(Hopscotch p_hopscotch) : base(p_hopscotch) { }

    public override void enter()
    {
        Entity enemy = m_hopscotch.getRandomEnemy();
        // With no enemy, the cycle skips the attack and rests.
        if (enemy == null)
        {
            rest();
            return;
        }
        // Only x is taken from the enemy, so it walks along its own height.
        m_spot = new Vector2(enemy.position.x, m_hopscotch.position.y);
        m_hopscotch.scaleX = m_spot.x > m_hopscotch.position.x ? 1 : -1;
        m_hopscotch.animator.Play("hop");
    }

    public override void update(float p_delta)
    {
        m_hopscotch.position = Vector2.MoveTowards(m_hopscotch.position, m_spot, SPEED * p_delta);
        if (Vector2.Distance(m_hopscotch.position, m_spot) < 0.01f)
        {
            m_hopscotch.changeState(Hopscotch.State.JUMP_ATTACK);
        }
    }
}

public class HopscotchJumpAttackState : HopscotchState
{
    public const float HEIGHT = 1.5f;
    public const float DURATION = 0.6f;
    public const float WALL_SPACING = 0.25f;

    Vector2 m_ground;
    float m_time;

    public HopscotchJumpAttackState(Hopscotch p_hopscotch) : base(p_hopscotch) { }

    public override void enter()
    {
        m_ground = m_hopscotch.position;
        m_time = 0f;
        m_hopscotch.damager.active = true;
        m_hopscotch.animator.Play("jump");
    }

    public override void update(float p_delta)
    {
        m_time += p_delta;
        float t = Mathf.Clamp01(m_time / DURATION);
        // 4t(1 − t) is 0 at both ends and 1 at t = 0.5, so the arc peaks at HEIGHT, 1.5 units,
        // after 0.3 seconds.
        m_hopscotch.position = m_ground + Vector2.up * HEIGHT * 4f * t * (1f - t);
        if (t < 1f)
        {
            return;
        }

        m_hopscotch.position = m_ground;
        m_hopscotch.damager.active = false;
        m_effectsController.ScreenShake(0.5f);
        // Walls are centred on the landing spot: 3 walls sit at −0.25, 0 and +0.25, and 2 walls
        // sit at ±0.125.
        int walls = level + 1;
        for (int i = 0; i < walls; i++)
        {
            TileEffect magma = m_gameController.currentRoom.Spawn<TileEffect>(EntityType.UNDEFINED, "MolliMagmaWall", true, true);
            magma.position = m_ground + Vector2.right * (i - (walls - 1) * 0.5f) * WALL_SPACING + Vector2.up * 0.5f / 16;
            magma.place(Vector2.down);
        }
        rest();
    }

    /// <summary>
    /// Turning the damager off here also covers leaving the state mid-jump.
    /// </summary>
    public override void exit()
    {
        m_hopscotch.damager.active = false;
    }
}

public class HopscotchDespawnState : HopscotchState
{
    public HopscotchDespawnState(Hopscotch p_hopscotch) : base(p_hopscotch) { }

    public override void enter()
    {
        m_hopscotch.damager.active = false;
        m_hopscotch.animator.Play("despawn", () => m_hopscotch.destroy());
    }
}
