/*
 * Pushes an active bomb that enters this trigger along the flashlight's push direction, then
 * reports the push back to the flashlight. Nothing happens until Initialize has supplied the
 * flashlight.
 */
using DG.Tweening;
using UnityEngine;

public class TriggerVelocityPusher : MonoBehaviour
{
    public float m_pushSpeed = 4f;
    public float m_pushTime = 0.5f;

    private FlashlightEntity m_flashlight;
    private BoxCollider2D m_boxCollider;

    public BoxCollider2D boxCollider
    {
        get
        {
            if (m_boxCollider == null)
            {
                m_boxCollider = GetComponent<BoxCollider2D>();
            }
            return m_boxCollider;
        }
    }

    public void Initialize(FlashlightEntity p_flashlight)
    {
        m_flashlight = p_flashlight;
    }

    void OnTriggerEnter2D(Collider2D p_other)
    {
        if (m_flashlight == null)
        {
            return;
        }

        Bomb bomb = p_other.GetComponentInParent<Bomb>();
        if (bomb == null || !bomb.active)
        {
            return;
        }

        Vector2 velocity = m_flashlight.PushDir.normalized * m_pushSpeed;
        Rigidbody2D body = bomb.GetComponent<Rigidbody2D>();
        // Bombs with a Rigidbody2D get a velocity. Others tween to the spot that velocity would
        // reach in m_pushTime, e.g. 4 × 0.5 = 2 units, clamped inside the room bounds.
        if (body)
        {
            body.velocity = velocity;
        }
        else
        {
            Vector2 target = bomb.position + velocity * m_pushTime;
            target.x = Mathf.Clamp(target.x, Room.MIN_X, Room.MAX_X);
            target.y = Mathf.Clamp(target.y, Room.MIN_Y, Room.MAX_Y);
            bomb.transform.DOMove(target, m_pushTime).SetEase(Ease.OutQuad);
        }

        m_flashlight.OnPushedTrigger();
    }
}
