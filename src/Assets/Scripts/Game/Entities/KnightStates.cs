/*
 * Knight enemy states that cycle FIND_PLAYER, ATTACK and BOUNCE, plus a DEATH state. The search
 * fades the knight out, moves it beside the player on the player's floor and fades it back in,
 * with the hit box off while it is faded. The attack swings a set number of times, arming the
 * damager and optionally spawning a tile hazard, and then the bounce slides the knight away from
 * the player. All the states share the knight's alpha, hitBox and damager.
 */
using UnityEngine;

public class KnightState : EntityState
{
    public const float FADE_TIME = 0.25f;

    protected Knight m_knight;

    public KnightState(Knight p_knight) : base(p_knight)
    {
        m_knight = p_knight;
    }

    protected Player player
    {
        get { return m_gameController.player; }
    }

    // Sprites look left; a negative scale looks right.
    protected void facePlayer()
    {
        if (player)
        {
            m_knight.scaleX = player.position.x > m_knight.position.x ? -1 : 1;
        }
    }
}

public class KnightFindPlayerState : KnightState
{
    public const float DISTANCE_FROM_PLAYER = 0.75f;

    float m_timer;
    int m_step; // 0: waiting, 1: fading out, 2: fading in
    /// <summary>
    /// Kept across entries, so only the first search waits waitForFirstFadeDuration; later searches
    /// start fading on their first update.
    /// </summary>
    bool m_firstTime = true;

    public KnightFindPlayerState(Knight p_knight) : base(p_knight)
    {
    }

    public override void enter()
    {
        m_knight.damager.active = false;
        m_timer = 0f;
        // A knight that is already invisible skips the wait and the fade-out, jumping beside the
        // player and fading straight in.
        if (m_knight.alpha > 0f)
        {
            m_step = 0;
        }
        else
        {
            m_knight.hitBox.active = false;
            moveBesidePlayer();
            m_step = 2;
        }
    }

    public override void update(float p_delta)
    {
        m_timer += p_delta;
        if (m_step == 0)
        {
            float wait = m_firstTime ? m_knight.waitForFirstFadeDuration : 0f;
            if (m_timer >= wait)
            {
                m_knight.hitBox.active = false;
                m_step = 1;
                m_timer = 0f;
            }
        }
        else if (m_step == 1)
        {
            // Alpha falls linearly from 1 to 0; 0.1 seconds in gives 1 - 0.1 / 0.25 = 0.6.
            m_knight.alpha = 1f - Mathf.Clamp01(m_timer / FADE_TIME);
            if (m_timer >= FADE_TIME)
            {
                moveBesidePlayer();
                m_step = 2;
                m_timer = 0f;
            }
        }
        else
        {
            m_knight.alpha = Mathf.Clamp01(m_timer / FADE_TIME);
            if (m_timer >= FADE_TIME)
            {
                m_firstTime = false;
                // The hit box comes back only once the knight is fully visible, so a faded knight
                // cannot be hit.
                m_knight.hitBox.active = true;
                m_knight.changeState(Knight.State.ATTACK);
            }
        }
    }

    void moveBesidePlayer()
    {
        Room room = m_gameController.currentRoom;
        if (!player || room == null)
        {
            return;
        }
        float side = Random.value < 0.5f ? -1f : 1f;
        float x = player.position.x + side * DISTANCE_FROM_PLAYER;
        // If the chosen side lands within 0.25 of a room edge, the other side is tried, and the
        // clamp below still applies. With the player 0.5 inside MAX_X and side +1, x is MAX_X +
        // 0.25, so it flips to MAX_X - 1.25.
        if (x < Room.MIN_X + 0.25f || x > Room.MAX_X - 0.25f)
        {
            x = player.position.x - side * DISTANCE_FROM_PLAYER;
        }
        x = Mathf.Clamp(x, Room.MIN_X + 0.25f, Room.MAX_X - 0.25f);
        m_knight.position = new Vector2(x, room.getFloorYPos(player.getFloor()));
        facePlayer();
        if (m_knight.animator)
        {
            m_knight.animator.Play("idle");
        }
    }
}

public class KnightAttackState : KnightState
{
    /// <summary>
    /// Not reset in enter, because enter runs again for each extra swing; it counts swings until
    /// the bounce.
    /// </summary>
    int m_attacks;
    bool m_swingDone;

    public KnightAttackState(Knight p_knight) : base(p_knight)
    {
    }

    public override void enter()
    {
        facePlayer();
        m_swingDone = false;
        m_knight.damager.active = true;

        if (m_knight.spawnsHazards && m_knight.tileHazard)
        {
            spawnHazard();
        }

        if (m_knight.animator)
        {
            // The animation's completion callback marks the swing done; without an animator the
            // swing counts as done at once and finishes on the next update.
            m_knight.animator.Play("attack", () => m_swingDone = true);
        }
        else
        {
            m_swingDone = true;
        }
    }

    public override void update(float p_delta)
    {
        if (!m_swingDone)
        {
            return;
        }
        m_knight.damager.active = false;
        m_attacks++;
        // Max(1, …) makes a limit of 0 or less still bounce after one swing. With a limit of 3,
        // swings one and two restart through enter and the third goes to BOUNCE.
        if (m_attacks >= Mathf.Max(1, m_knight.attackTimesBeforeBounce))
        {
            m_attacks = 0;
            m_knight.changeState(Knight.State.BOUNCE);
        }
        else
        {
            enter();
        }
    }

    public override void exit()
    {
        m_knight.damager.active = false;
    }

    void spawnHazard()
    {
        Room room = m_gameController.currentRoom;
        if (room == null)
        {
            return;
        }
        // Sprites look left at scale 1, so facing is +1 (right) when scaleX is -1.
        float facing = -m_knight.scaleX;
        TileEffect hazard = room.Spawn<TileEffect>(EntityType.UNDEFINED, m_knight.tileHazard.name);
        if (m_knight.spawnHazardsOnWalls)
        {
            float wallX = facing > 0 ? Room.MAX_X : Room.MIN_X;
            hazard.position = new Vector2(wallX, m_knight.position.y + 0.5f);
            hazard.m_dissipateTime = m_knight.floorHazardAliveTime;
            hazard.place(new Vector2(facing, 0f));
        }
        else
        {
            // Floor hazards go floorHazardSpawnDist ahead, clamped to the room; a knight at x 1
            // facing left with distance 0.5 puts the hazard at x 0.5.
            float x = Mathf.Clamp(m_knight.position.x + facing * m_knight.floorHazardSpawnDist, Room.MIN_X, Room.MAX_X);
            hazard.position = new Vector2(x, room.getFloorYPos(m_knight.getFloor()));
            hazard.m_dissipateTime = m_knight.floorHazardAliveTime;
            hazard.place(Vector2.down);
        }
    }
}

public class KnightBounceBackState : KnightState
{
    public const float BOUNCE_DISTANCE = 0.75f;
    public const float BOUNCE_TIME = 0.4f;

    float m_timer;
    float m_startX;
    float m_targetX;

    public KnightBounceBackState(Knight p_knight) : base(p_knight)
    {
    }

    public override void enter()
    {
        m_knight.damager.active = false;
        m_timer = 0f;
        m_startX = m_knight.position.x;
        // Moves away from the player, or to the right when there is no player.
        float away = player && player.position.x > m_startX ? -1f : 1f;
        m_targetX = Mathf.Clamp(m_startX + away * BOUNCE_DISTANCE, Room.MIN_X + 0.25f, Room.MAX_X - 0.25f);
        if (m_knight.animator)
        {
            m_knight.animator.Play("bounce");
        }
    }

    public override void update(float p_delta)
    {
        m_timer += p_delta;
        // k runs from 0 to 1 over BOUNCE_TIME; 0.2 seconds in puts the knight halfway.
        float k = Mathf.Clamp01(m_timer / BOUNCE_TIME);
        m_knight.position = new Vector2(Mathf.Lerp(m_startX, m_targetX, k), m_knight.position.y);
        if (k >= 1f)
        {
            m_knight.changeState(Knight.State.FIND_PLAYER);
        }
    }
}

public class KnightDeathState : KnightState
{
    public KnightDeathState(Knight p_knight) : base(p_knight)
    {
    }

    public override void enter()
    {
        m_knight.damager.active = false;
        m_knight.hitBox.active = false;
        m_knight.alpha = 1f;
    }
}
