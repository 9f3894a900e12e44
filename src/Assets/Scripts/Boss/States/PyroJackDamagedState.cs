/*
 * Boss state entered on a hit: it makes Jack invincible, explodes his bombs and removes his vine
 * barriers, then moves to the next state when the damaged animation ends.
 */
using DG.Tweening;
using UnityEngine;

public class PyroJackDamagedState : PyroJackState
{
    public PyroJackDamagedState(BossEntity p_boss) : base(p_boss)
    {
    }

    public override void enter()
    {
        AudioController.Play("JackDamage");
        m_jack.setInvincible(true);
        m_jack.explodeBombs();
        m_jack.animator.Play(JackAnimations.damaged, OnDamageComplete);
        m_jack.despawnVineBarriers();
    }

    private void OnDamageComplete()
    {
        m_jack.nextState();
    }
}
