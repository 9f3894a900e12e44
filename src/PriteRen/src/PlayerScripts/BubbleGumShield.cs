/*
 * A shield attachment that holds a defense count, plays a hit clip while defense remains, and
 * destroys itself after a pop clip.
 */
using UnityEngine;

public class BubbleGumShield : PlayerAttachment
{
    [HideInInspector]
    public int m_defense;

    // the Phantom King Omega raises and lowers his
    public Vector2 localPosition
    {
        get { return transform.localPosition; }
        // Keeps the current z so sorting depth does not change.
        set { transform.localPosition = new Vector3(value.x, value.y, transform.localPosition.z); }
    }

    public override void initialize()
    {
        base.initialize();
        m_animator.Play("idle");
    }

    public void OnSpawn()
    {
        m_animator.Play("spawn", () => m_animator.Play("idle"));
    }

    public void doDamage()
    {
        // Defense never drops below 0, and the hit clip plays only while some defense is left.
        m_defense = Mathf.Max(0, m_defense - 1);
        AudioController.Play("UI-ClickDrop");
        if (m_defense > 0)
        {
            m_animator.Play("hit", () => m_animator.Play("idle"));
        }
    }

    public void pop()
    {
        m_defense = 0;
        AudioController.Play("PumpkinBomb");
        // The object is destroyed when the pop clip ends.
        m_animator.Play("pop", destroy);
    }
}
