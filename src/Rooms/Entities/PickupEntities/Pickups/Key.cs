/*
 * Key that follows the player as an IFollower once collected, until it reaches a door. Three flags
 * gate collection: it can be picked up only when ready is set, it is not spawning, and it has not
 * yet reached a door.
 */
using UnityEngine;
using DG.Tweening;

public class Key : Pickup, IFollower
{
    private bool ready;

    private bool m_spawning;
    private bool m_moveToDoor;

    public string id => "Key";

    public UnityEngine.Object reference => this;

    public Vector2 pos { get => position; set => position = value; }

    public override void initialize()
    {
        base.initialize();

        // A newly initialized key can't be collected until jumpToPosition or Unlock runs.
        ready = false;
        m_spawning = true;
        m_moveToDoor = false;
        m_animator.Play("idle");
    }

    public void jumpToPosition(float p_duration)
    {
        m_spawning = true;
        m_moveToDoor = false;

        ready = true;
        // Fixed world target. Collection stays blocked until the jump tween completes.
        Vector2 pos = new Vector2(0, -2.3f);

        transform.DOJump(pos, 3, 1, p_duration).OnComplete(() =>
        {
            m_spawning = false;
        });
    }

    /// <summary>
    /// Makes the key collectable at once, without the jump.
    /// </summary>
    public void Unlock()
    {
        ready = true;
        m_spawning = false;
    }

    public override void OnPlayerContact(Player p_player)
    {
        // The containsFollower check stops repeated contacts from adding the key twice.
        if (ready && !m_spawning && !m_moveToDoor && !p_player.containsFollower(this))
        {
            AudioController.Play("Key_Pickup");
            p_player.addFollower(this);
        }
    }

    public void doorReached(Door p_door)
    {
        // Reported through hasFollowObjectiveBeenReached, and it also blocks further pickup.
        m_moveToDoor = true;
    }

    public bool insertFront => false;

    public void followObjectiveReached()
    {
    }

    public bool hasFollowObjectiveBeenReached()
    {
        return m_moveToDoor;
    }
}
