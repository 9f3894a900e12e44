/*
 * Opens a timed window in which the king can be hit. It plays "tired-start", then turns the hit
 * box on and loops "tired-loop" for a fixed time, then closes the window with "tired-end" and
 * returns to the fade-in-and-out state. The countdown in update runs only after "tired-start" has
 * finished.
 */
using UnityEngine;

public class PhantomKingVulnerableState : PhantomKingBossState
{
    public const float VULNERABLE_ANIM_LOOP_TIME = 0.84f;

    public const int LOOPS = 3;

    public bool m_vulnerable;
    public float m_waitTimer;

    public PhantomKingVulnerableState(BossEntity p_boss) : base(p_boss) {
    }

    public override void enter()
    {
        AudioController.Play("PhantomKing-Tired");

        m_vulnerable = false;
        // 0.84 × 3 = 2.52 s, the length of three loops of "tired-loop".
        m_waitTimer = VULNERABLE_ANIM_LOOP_TIME * LOOPS;

        m_king.damager.active = false;
        m_king.animator.Play("tired-start", OnTiredStart);
        m_king.m_aura.gameObject.SetActive(true);
        m_king.m_aura.Play("dispelled", () => { m_king.m_aura.gameObject.SetActive(false); });
        // Invincibility is lifted here, but the hit box only turns on once "tired-start" has
        // finished.
        m_king.setInvincible(false);
    }

    public override void update(float p_delta)
    {
        if (m_vulnerable)
        {
            m_waitTimer -= p_delta;
            if (m_waitTimer <= 0f)
            {
                m_vulnerable = false;
                // When the timer runs out, the damager is on, the hit box is off and the king is
                // invincible during "tired-end". OnTiredEnd switches the damager off again before
                // leaving.
                m_king.damager.active = true;
                m_king.hitBox.active = false;
                m_king.setInvincible(true);
                m_king.animator.Play("tired-end", OnTiredEnd);
            }
        }
    }

    private void OnTiredStart()
    {
        m_king.hitBox.active = true;
        m_vulnerable = true;
        m_king.animator.Play("tired-loop");
    }

    private void OnTiredEnd()
    {
        m_king.damager.active = false;
        m_king.changeState(PhantomKing.State.FADE_IN_AND_OUT);
    }
}
