/*
 * Room exit entity with three looks: closed, accessible (lit) and open. A door starts closed and
 * ignores the player until enable is called. When the player touches a door that is enabled or
 * already open during gameplay, the door opens, passes itself to any following Key, records itself
 * as the current door and switches the game to the room exit state.
 */
using UnityEngine;
using DG.Tweening;

public class Door : Entity
{
    public GameObject m_light;

    [HideInInspector]
    public bool m_open;

    protected bool m_enabled;

    public override void initialize()
    {
        base.initialize();
        m_open = false;
        m_enabled = false;
        alpha = 1f;
        setLight(false);
        playAnimation("closed");
    }

    public void enable()
    {
        m_enabled = true;
        setLight(true);
        playAnimation("accessible");
    }

    public void disable()
    {
        m_enabled = false;
        m_open = false;
        setLight(false);
        playAnimation("closed");
    }

    /// <summary>
    /// The guard makes the sound and the open animation play only once; when "open" finishes, the
    /// animator loops "idle-loop".
    /// </summary>
    public virtual void open()
    {
        if (m_open)
        {
            return;
        }

        m_open = true;
        AudioController.Play("Door-Open");
        if (m_animator)
        {
            m_animator.Play("open", () => m_animator.Play("idle-loop"));
        }
    }

    public void SetAlpha(float p_alpha)
    {
        alpha = p_alpha;
    }

    /// <summary>
    /// m_active turns true at once, before the fade ends, so the door can already be triggered
    /// while it is still fading in.
    /// </summary>
    public void fadeIn(float p_duration)
    {
        StopAllCoroutines(); // a fade out still running
        m_active = true;
        if (m_renderer)
        {
            m_renderer.DOFade(1f, p_duration);
        }
    }

    public override void triggerEnter(Collider2D p_other)
    {
        if (!m_active || m_stateController == null || m_stateController.currentState != StateDefinition.GAME_UPDATE)
        {
            return;
        }

        Player player = p_other.transform.GetComponentInParent<Player>();
        if (player == null)
        {
            return;
        }

        // An already open door skips the enabled check and leads straight to the exit.
        if (!m_open)
        {
            if (!m_enabled)
            {
                return;
            }

            Key key = player.getFollower("Key") as Key;
            if (key != null)
            {
                key.doorReached(this);
            }
            open();
        }

        m_gameController.setCurrentDoor(this);
        m_stateController.changeState(StateDefinition.GAME_EXIT_ROOM);
    }

    void setLight(bool p_on)
    {
        if (m_light)
        {
            m_light.SetActive(p_on);
        }
    }

    void playAnimation(string p_name)
    {
        if (m_animator)
        {
            m_animator.Play(p_name);
        }
    }
}
