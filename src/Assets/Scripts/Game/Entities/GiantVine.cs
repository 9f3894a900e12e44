/*
 * Hazard that runs a timed cycle. startTell plays a warning animation and then continues as
 * startBurst does: it waits moveOutDelay, emerges with its damager on, holds for moveInDelay, then
 * retracts, sets kill and destroys itself. update only advances the two waiting phases; animation
 * callbacks advance the rest.
 */
using UnityEngine;

public class GiantVine : Entity
{
	private enum Phase { NONE, TELL, WAIT_OUT, OUT, WAIT_IN, IN }

	public float moveOutDelay = 0.5f;
	public float moveInDelay = 0.5f;

	[HideInInspector]
	public bool kill;

	private Phase m_phase;
	private float m_timer;

	public override void initialize()
	{
		base.initialize();
		kill = false;
		m_phase = Phase.NONE;
		// The vine deals no damage until it actually bursts out.
		m_damager.active = false;
	}

	public void startTell()
	{
		kill = false;
		m_phase = Phase.TELL;
		AudioController.Play("Vine-Tell");
		m_animator.Play("tell", OnTellFinished);
	}

	public void startBurst()
	{
		kill = false;
		m_phase = Phase.WAIT_OUT;
		m_timer = moveOutDelay;
	}

	private void OnTellFinished()
	{
		m_phase = Phase.WAIT_OUT;
		m_timer = moveOutDelay;
	}

	public override void update(float p_deltaTime)
	{
		if (m_phase == Phase.WAIT_OUT)
		{
			m_timer -= p_deltaTime;
			if (m_timer <= 0f)
			{
				m_phase = Phase.OUT;
				m_damager.active = true;
				AudioController.Play("Vine-Burst");
				m_animator.Play("move-out", OnMovedOut);
			}
		}
		else if (m_phase == Phase.WAIT_IN)
		{
			m_timer -= p_deltaTime;
			if (m_timer <= 0f)
			{
				m_phase = Phase.IN;
				m_animator.Play("move-in", OnMovedIn);
			}
		}
	}

	private void OnMovedOut()
	{
		m_phase = Phase.WAIT_IN;
		m_timer = moveInDelay;
		m_animator.Play("idle-out");
	}

	private void OnMovedIn()
	{
		m_phase = Phase.NONE;
		// Damage stays on only from the burst until the retraction finishes.
		m_damager.active = false;
		kill = true;
		destroy();
	}
}
