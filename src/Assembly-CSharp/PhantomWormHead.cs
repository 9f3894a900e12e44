/// <summary>
/// Drops gloop twice each time the head crosses the arena, keeping to the bands between x = -2.2
/// and -2 and between x = 2 and 2.2. The first band it reaches while moving into the arena lays the
/// entrance gloop. The matching band on the far side, in the same direction, lays the exit gloop
/// and re-arms the cycle. setInvincible replaces the base version entirely: it only toggles the hit
/// box and swaps idle animations, and leaves any "damaged" animation running.
/// </summary>
public class PhantomWormHead : PhantomWormPart
{
	private bool m_laidEntranceGloop;

	private bool m_laidExitGloop;

	public override void initialize()
	{
		base.initialize();
		m_laidEntranceGloop = false;
		m_laidExitGloop = true;
		m_deathSound = "GhostWorm-HeadDeath";
	}

	public override void setInvincible(bool p_invincible)
	{
		m_hitBox.active = !p_invincible;
		if (!m_animator.CurrentAnimationName.Equals("damaged"))
		{
			if (p_invincible)
			{
				m_animator.Play("idle-invincible");
			}
			else
			{
				m_animator.Play("idle");
			}
		}
	}

	public override void update(float p_deltaTime)
	{
		base.update(p_deltaTime);
		if (!m_laidEntranceGloop)
		{
			if (isMovingRight && position.x > -2.2f && position.x < -2f)
			{
				m_laidEntranceGloop = true;
				m_laidExitGloop = false;
				m_worm.layGloopLeft();
			}
			if (isMovingLeft && position.x < 2.2f && position.x > 2f)
			{
				m_laidEntranceGloop = true;
				m_laidExitGloop = false;
				m_worm.layGloopRight();
			}
		}
		else if (!m_laidExitGloop)
		{
			if (isMovingRight && position.x < 2.2f && position.x > 2f)
			{
				m_laidEntranceGloop = false;
				m_laidExitGloop = true;
				m_worm.layGloopRight();
			}
			if (isMovingLeft && position.x > -2.2f && position.x < -2f)
			{
				m_laidEntranceGloop = false;
				m_laidExitGloop = true;
				m_worm.layGloopLeft();
			}
		}
	}
}
