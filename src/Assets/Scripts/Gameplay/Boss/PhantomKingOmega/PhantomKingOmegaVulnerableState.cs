/*
 * Opens the boss to damage for a fixed time: tired-start lowers the bubble shield and OnTiredStart
 * enables the hit box. tired-loop runs while update counts down, and tired-end raises the shield
 * before the next state. The shield only moves when it is active.
 */
using UnityEngine;

public class PhantomKingOmegaVulnerableState : PhantomKingOmegaState
{
	public const float SHIELD_SPEED_DOWN = 1.5625f;
	public const float SHIELD_SPEED_UP = 2.0833335f; 
	public const float VULNERABLE_ANIM_LOOP_TIME = 0.84f; // 0.21 (25f) * 4 for 3 loops, plus a litte be for longer time
	public bool m_vulnerable = false;
	public float m_waitTimer = 0f;
	public Vector3 SHIELD_DOWN_POS = new Vector3(0f, -0.875f);
	public Vector3 SHIELD_UP_POS = new Vector3(0f, -0.5f);

	/// <summary>
	/// Set only in enter and on reaching the lowered position, and only while the shield is active.
	/// </summary>
	public float shieldSpeed;
	public const int LOOPS = 3;

	public PhantomKingOmegaVulnerableState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		AudioController.Play("PhantomKing-Tired");
		m_vulnerable = false;
		// 3 × 0.84 = 2.52 seconds, counted only once OnTiredStart sets m_vulnerable.
		m_waitTimer = VULNERABLE_ANIM_LOOP_TIME * LOOPS;
		m_king.damager.active = false;

		m_king.animator.Play("tired-start", OnTiredStart);

        m_king.aura.SetActive(true);
        m_king.aura.Play("dispelled", () => { m_king.aura.SetActive(false); });

		m_king.setInvincible(false);

        if (m_king.bubbleShield.isActive())
        {
            shieldSpeed = SHIELD_SPEED_DOWN;
            m_king.bubbleShield.localPosition = SHIELD_UP_POS;
        }
	}

	public override void update(float p_delta)
	{
		if (m_vulnerable)
		{
			m_waitTimer -= p_delta;
			if (m_waitTimer <= 0f)
			{
				m_vulnerable = false;
				// The damager is on during tired-end; OnTiredEnd turns it off again.
				m_king.damager.active = true;
				m_king.hitBox.active = false;
				m_king.setInvincible(true);

				m_king.animator.Play("tired-end", OnTiredEnd);
			}
		}

		if (!m_vulnerable && m_king.bubbleShield.isActive())
		{
			if (m_king.animator.CurrentAnimationName.Equals("tired-start"))
			{
				// The shield travels 0.375 units: about 0.24 s down at 1.5625 units per second,
				// and 0.18 s up at the faster speed.
				if (m_king.animator.CurrentFrame >= 4 && m_king.animator.CurrentFrame < 8)
				{
					m_king.bubbleShield.localPosition = Vector2.MoveTowards(m_king.bubbleShield.localPosition, SHIELD_DOWN_POS, shieldSpeed * p_delta);
					if (Vector2.Distance(m_king.bubbleShield.localPosition, SHIELD_DOWN_POS) < 0.1f)
					{
						m_king.bubbleShield.localPosition = SHIELD_DOWN_POS;
						shieldSpeed = SHIELD_SPEED_UP;
					}
				}
			}
			else if (m_king.animator.CurrentAnimationName.Equals("tired-end"))
			{
				if (m_king.animator.CurrentFrame >= 3 && m_king.animator.CurrentFrame < 6)
				{
					m_king.bubbleShield.localPosition = Vector2.MoveTowards(m_king.bubbleShield.localPosition, SHIELD_UP_POS, shieldSpeed * p_delta);
					if (Vector2.Distance(m_king.bubbleShield.localPosition, SHIELD_UP_POS) < 0.1f)
					{
						m_king.bubbleShield.localPosition = SHIELD_UP_POS;
					}
				}
			}
		}
	}

	public override void exit()
	{
		// Resets the shield and turns off the hit box and damager, however the state is left.
		m_king.bubbleShield.localPosition = SHIELD_UP_POS;
		m_king.hitBox.active = false;
		m_king.damager.active = false;
	}

	private void OnTiredStart()
	{
		m_king.bubbleShield.localPosition = new Vector3(0f, -0.875f);
		m_king.hitBox.active = true;
		m_vulnerable = true;
		m_king.animator.Play("tired-loop");
	}

	private void OnTiredEnd()
	{
		m_king.bubbleShield.localPosition = new Vector3(0f, -0.5f);
		m_king.damager.active = false;
		m_king.goToNextState();
	}
}
