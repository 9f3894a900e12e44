/*
 * State classes that drive a GhostGift through Entity's state machine. Spawn plays an intro, then
 * hands over to MOVE. MOVE drifts sideways with a sine bob for 3 to 5 seconds, then switches to
 * TELEPORT_OUT. TELEPORT_OUT vanishes and passes to TELEPORT_IN, which reappears at a random room
 * point and returns to MOVE. Despawn ends the cycle, optionally granting the HUD's ghost gift
 * before the entity is destroyed. Whenever a state's enter finds no animator, it jumps straight to
 * the next state.
 */
using UnityEngine;

public class GhostGiftState : EntityState
{
    protected GhostGift m_gift;

    public GhostGiftState(GhostGift p_gift) : base(p_gift)
    {
        m_gift = p_gift;
    }
}

public class GhostGiftSpawnState : GhostGiftState
{
    public GhostGiftSpawnState(GhostGift p_gift) : base(p_gift)
    {
    }

    public override void enter()
    {
        // The gift cannot be hit during the spawn animation; exit switches its hit box back on.
        if (m_gift.hitBox) m_gift.hitBox.active = false;
        if (m_gift.animator)
        {
            m_gift.animator.Play("spawn", () => m_gift.changeState(GhostGift.State.MOVE));
        }
        else
        {
            m_gift.changeState(GhostGift.State.MOVE);
        }
    }

    public override void exit()
    {
        if (m_gift.hitBox) m_gift.hitBox.active = true;
    }
}

public class GhostGiftTeleportInState : GhostGiftState
{
    public GhostGiftTeleportInState(GhostGift p_gift) : base(p_gift)
    {
    }

    public override void enter()
    {
        if (m_gift.hitBox) m_gift.hitBox.active = false;
        Room room = m_gameController.currentRoom;
        if (room != null)
        {
            m_gift.position = room.getRandomPoint();
        }
        // Picks a random heading of -1 or 1; scaleX is set to its negation, the same flip rule
        // MOVE uses.
        m_gift.lastDir = Random.value < 0.5f ? -1 : 1;
        m_gift.scaleX = -m_gift.lastDir;
        AudioController.Play("GhostKing-Reappear");
        if (m_gift.animator)
        {
            m_gift.animator.Play("teleport-in", () =>
            {
                // The animation callback may arrive after another state has taken over, so it
                // advances only if the gift is still teleporting in.
                if (m_gift.isState(GhostGift.State.TELEPORT_IN))
                {
                    m_gift.changeState(GhostGift.State.MOVE);
                }
            });
        }
        else
        {
            m_gift.changeState(GhostGift.State.MOVE);
        }
    }
}

public class GhostGiftMoveState : GhostGiftState
{
    public const float SPEED = 0.75f;
    public const float BOB_HEIGHT = 0.1f;
    public const float BOB_SPEED = 4f;
    public const float MIN_MOVE_TIME = 3f;
    public const float MAX_MOVE_TIME = 5f;

    float m_timer;
    float m_moveTime;
    float m_baseY;

    public GhostGiftMoveState(GhostGift p_gift) : base(p_gift)
    {
    }

    public override void enter()
    {
        if (m_gift.hitBox) m_gift.hitBox.active = true;
        m_timer = 0f;
        m_moveTime = Random.Range(MIN_MOVE_TIME, MAX_MOVE_TIME);
        // The bob is measured from the height on entry, so each move phase keeps the y it started
        // at.
        m_baseY = m_gift.position.y;
        if (m_gift.animator)
        {
            m_gift.animator.Play("idle");
        }
    }

    public override void update(float p_delta)
    {
        m_timer += p_delta;
        float x = m_gift.position.x + m_gift.lastDir * SPEED * p_delta;
        // Turns around 0.25 short of either room edge, but only when heading outward, so a gift
        // already inside the margin is not flipped back and forth every frame.
        if ((x > Room.MAX_X - 0.25f && m_gift.lastDir > 0) || (x < Room.MIN_X + 0.25f && m_gift.lastDir < 0))
        {
            m_gift.lastDir = -m_gift.lastDir;
            m_gift.scaleX = -m_gift.lastDir;
        }
        // Example: at timer 0.4, sin(1.6) is about 1, so y sits about 0.1 above the base.
        m_gift.position = new Vector2(x, m_baseY + Mathf.Sin(m_timer * BOB_SPEED) * BOB_HEIGHT);

        if (m_timer >= m_moveTime)
        {
            m_gift.changeState(GhostGift.State.TELEPORT_OUT);
        }
    }
}

public class GhostGiftTeleportOutState : GhostGiftState
{
    public GhostGiftTeleportOutState(GhostGift p_gift) : base(p_gift)
    {
    }

    public override void enter()
    {
        if (m_gift.hitBox) m_gift.hitBox.active = false;
        AudioController.Play("GhostKing-Disappear");
        if (m_gift.animator)
        {
            m_gift.animator.Play("teleport-out", () =>
            {
                // Same guard as teleport-in: a late callback does nothing once the state has
                // changed.
                if (m_gift.isState(GhostGift.State.TELEPORT_OUT))
                {
                    m_gift.changeState(GhostGift.State.TELEPORT_IN);
                }
            });
        }
        else
        {
            m_gift.changeState(GhostGift.State.TELEPORT_IN);
        }
    }
}

public class GhostGiftDespawnState : GhostGiftState
{
    public GhostGiftDespawnState(GhostGift p_gift) : base(p_gift)
    {
    }

    public override void enter()
    {
        if (m_gift.hitBox) m_gift.hitBox.active = false;
        if (m_gift.damager) m_gift.damager.active = false;
        // Marked inactive first, so HitBox.hit refuses hits while the despawn animation plays.
        m_gift.active = false;
        if (m_gift.giveGift && m_gift.gameHud)
        {
            AudioController.Play("GetItem");
            m_gift.gameHud.giveGhostGift();
        }
        // The despawn animation's callback is what destroys the gift, so without a playable
        // animation destroy is called directly.
        if (m_gift.animator && m_gift.gameObject.activeInHierarchy)
        {
            m_gift.animator.Play("despawn", () => m_gift.destroy());
        }
        else
        {
            m_gift.destroy();
        }
    }
}
