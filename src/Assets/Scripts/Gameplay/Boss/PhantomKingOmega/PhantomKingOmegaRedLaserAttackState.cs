/*
 * Runs the red laser attack through the same callback chain as the blue one, but without spikes:
 * dark aura, charge sound and laugh, then attack-red with the 8 second timer. The attack voice
 * plays at laugh frame 15 and the red laser switches on at attack frame 6. When the timer runs
 * out, the laser turns off and the finish animation sends the boss to VULNERABLE; the boss is
 * invincible throughout.
 */
using UnityEngine;

public class PhantomKingOmegaRedLaserAttackState : PhantomKingOmegaState
{
	/// <summary>
	/// Counted from the start of attack-red, so the beam is on for 8 seconds minus the frames
	/// before frame 6.
	/// </summary>
	public const float ATTACK_TIME = 8f;

	public float m_attackTimer = 0f;
	public bool m_attacking = false;

    private bool activatedLaser;
    private bool playedAttackVoice;

	public PhantomKingOmegaRedLaserAttackState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		m_attacking = false;
		m_attackTimer = 0f;
        activatedLaser = false;
        playedAttackVoice = false;

		m_king.setInvincible(true);

		m_king.animator.Play("spawn-dark-aura", attack);
	}

	public override void update(float p_delta)
	{
		if (m_attacking)
		{
			m_attackTimer += p_delta;

			if (m_attackTimer >= ATTACK_TIME)
			{
				m_attacking = false;
				m_attackTimer = 0f;

				finishAttack();
			}
		}

        if (m_king.animator.CurrentAnimationName.Equals("laugh-red-invincible") && !playedAttackVoice && m_king.animator.CurrentFrame == 15)
        {
            playedAttackVoice = true;
            AudioController.Play("PhantomKing-AttackVoice");
        }
        
        if (m_king.animator.CurrentAnimationName.Equals("attack-red") && !activatedLaser && m_king.animator.CurrentFrame == 6)
        {
            activatedLaser = true;
            LaserColumn laser = m_king.getRedLaser();
            laser.activate();
        }
	}

	public override void exit()
	{

	}

	private void attack()
	{
		attackRed();
	}

	private void attackRed()
	{
		AudioController.Play("PhantomKing-RedBeamCharge");
		AudioController.Play("PhantomKing-Laugh");
		m_king.animator.Play("laugh-red-invincible", OnLaughFinished);
	}

	private void OnLaughFinished()
	{
		m_attacking = true;
		m_attackTimer = 0f;

		m_king.animator.Play("attack-red");
	}

	private void finishAttack()
	{
		m_king.animator.Play("attack-red-finish", OnAttackFinished);

		LaserColumn laser = m_king.getRedLaser();
		laser.deactivate();
	}

	private void OnAttackFinished()
	{
		m_king.changeState(PhantomKingOmega.State.VULNERABLE);
	}
}
