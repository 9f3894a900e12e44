/*
 * Door for a treasure pedestal. It starts closed and opens through two animations, and it ignores
 * its own trigger because the pedestal handles contact.
 */
using UnityEngine;

public class TreasureDoor : Door 
{
    public override void initialize()
    {
        base.initialize();
        m_open = false;
        m_animator.Play("closed");
    }

    public override void open()
    {
        if(!m_open)
        {
            // m_open becomes true only after "accessible" finishes and the full length of the
            // "open" animation has passed.
            m_animator.Play("accessible", ()=>
            {
                m_animator.Play("open");
                DG.Tweening.DOVirtual.DelayedCall(m_animator.GetCurrentAnimationLength(), () =>
                {
                    m_open = true;
                });
            });            
        }
    }

    public void vanish()
    {
        // vanish only switches off the light.
        if (m_light)
        {
            m_light.SetActive(false);
        }
    }

    public override void triggerEnter(Collider2D p_other)
    {
        //do nothing, the trigger is handled on the parent TreasurePedaestal
    }

    protected override void createShadow()
    {
        //no shadow
    }

    public override void updateShadow(float p_deltaTime)
    {
        //no shadow
    }
}
