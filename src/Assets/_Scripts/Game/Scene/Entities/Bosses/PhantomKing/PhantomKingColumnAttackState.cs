/*
 * Runs one column laser attack, switching between red and blue each time by flipping the king's
 * m_usingBlueAttackNext on entry. The king is invincible with its hitbox off while a laugh plays.
 * When the laugh ends, the attack animation and timer start, and update turns the lasers on once
 * the animation reaches LASER_FRAME. After ATTACK_TIME the lasers go off, a finish animation
 * plays, and when it ends the king moves to VULNERABLE.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhantomKingColumnAttackState : PhantomKingBossState
{
    public const float ATTACK_TIME = 6f;
    public const int LASER_FRAME = 8;

    private bool m_blue;
    private bool m_attacking;
    private bool m_activatedLasers;
    private float m_attackTimer;
    private List<LaserColumn> m_lasers;

    public PhantomKingColumnAttackState(BossEntity p_boss) : base(p_boss) { }

    public override void enter()
    {
        m_blue = m_king.m_usingBlueAttackNext;
        m_king.m_usingBlueAttackNext = !m_king.m_usingBlueAttackNext;

        m_attacking = false;
        m_activatedLasers = false;
        m_attackTimer = 0f;

        m_king.setInvincible(true);
        m_king.hitBox.active = false;

        m_king.m_aura.gameObject.SetActive(true);
        m_king.m_aura.Play("idle");

        string color = m_blue ? "blue" : "red";
        AudioController.Play(m_blue ? "PhantomKing-BlueBeamCharge" : "PhantomKing-RedBeamCharge");
        AudioController.Play("PhantomKing-Laugh");
        m_king.animator.Play("laugh-" + color, OnLaughFinished);
    }

    private void OnLaughFinished()
    {
        AudioController.Play(m_blue ? "PhantomKing-AttackVoice-Blue" : "PhantomKing-AttackVoice");
        m_attacking = true;
        // The six seconds count from here, not from enter, so the laugh does not shorten the
        // attack.
        m_attackTimer = 0f;
        m_king.animator.Play(m_blue ? "attack-blue" : "attack-red");
    }

    public override void update(float p_delta)
    {
        if (!m_attacking)
        {
            return;
        }

        if (!m_activatedLasers && m_king.animator.CurrentFrame >= LASER_FRAME)
        {
            m_activatedLasers = true;
            // Blue uses the king's single blue laser; red uses every laser returned by
            // getRedLasers.
            m_lasers = m_blue ? new List<LaserColumn>() { m_king.getBlueLaser() } : m_king.getRedLasers();
            for (int i = 0; i < m_lasers.Count; i++)
            {
                m_lasers[i].activate();
            }
        }

        m_attackTimer += p_delta;
        if (m_attackTimer >= ATTACK_TIME)
        {
            m_attacking = false;
            finishAttack();
        }
    }

    private void finishAttack()
    {
        if (m_lasers != null)
        {
            for (int i = 0; i < m_lasers.Count; i++)
            {
                m_lasers[i].deactivate();
            }
        }

        m_king.animator.Play(m_blue ? "attack-blue-finish" : "attack-red-finish", OnAttackFinished);
    }

    private void OnAttackFinished()
    {
        m_king.changeState(PhantomKing.State.VULNERABLE);
    }

    public override void exit()
    {
        // Clearing the flag stops update from starting lasers or finishing the attack after the
        // state has been left.
        m_attacking = false;
    }
}
