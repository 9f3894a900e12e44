/*
 * Moves the boss back to its predefined spot with fade animations before handing over to
 * nextState, keeping it invincible and harmless meanwhile. fadeOut and fadeIn call each other
 * through animation callbacks: fadeIn teleports the boss, and OnFadeIn counts the finished fades.
 * update fades the bubble shield along with the body. If the boss is already visible at its spot,
 * enter skips straight to nextState.
 */
using UnityEngine;

public class PhantomKingOmegaFadeInAndOutState : PhantomKingOmegaState
{
	public const float WAIT_TIME_BETWEEN_FADES = 0f;
	public const float RIGHT_SIDE = 1.5f;
	public const float LEFT_SIDE = -1.5f;
	public const float MIN_PLAYER_DISTANCE = 1f;

	public const int MIN_TIMES_BEFORE_ATTACK = 1;
	public const int MAX_TIMES_BEFORE_ATTACK = 3;

	private int m_timesToFade;
	private int m_fadeCount;
	private float m_waitTimer;
	private bool m_isFadingOut;
	private Vector2[] m_fadePositions;
	private bool m_isFadingIn;

	public PhantomKingOmegaFadeInAndOutState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		// With one fade, fadeIn always uses the predefined spot: a count of 0 is not below 1 - 1,
		// and OnFadeIn then reaches 1 and leaves.
		m_timesToFade = 1;

		if (m_king.animator.isActive() && Vector2.Distance(m_king.getPredefinedPosition(), m_king.position) <= 0.1f)
		{
			m_king.changeState(m_king.nextState);
		}
		else
		{
			float yPosRowZero = m_gameController.currentRoom.getFloorYPos(0);
			float yPosRowOne = m_gameController.currentRoom.getFloorYPos(1);
			float yPosRowTwo = m_gameController.currentRoom.getFloorYPos(2);

			m_fadePositions = new Vector2[] {	new Vector2(RIGHT_SIDE, yPosRowZero), new Vector2(0f, yPosRowZero), new Vector2(LEFT_SIDE, yPosRowZero),
												new Vector2(RIGHT_SIDE, yPosRowOne), new Vector2(0f, yPosRowOne), new Vector2(LEFT_SIDE, yPosRowOne),
												new Vector2(RIGHT_SIDE, yPosRowTwo), new Vector2(0f, yPosRowTwo), new Vector2(LEFT_SIDE, yPosRowTwo) };

			m_king.setInvincible(true);
			m_king.hitBox.active = false;
			m_king.damager.active = false;

			m_fadeCount = 0;

			// A hidden body, as the eye attack leaves it, has nothing to fade out, so it only
			// fades in.
			if (!m_king.animator.isActive())
			{
				m_king.animator.SetActive(true);
				fadeIn();
			}
			else
				fadeOut();
		}
	}

	public override void update(float p_delta)
	{
		if (shouldFadeOut(p_delta))
		{
			fadeOut();
		}

		// Shield alpha falls at 1 per second from frame 8 of fade-out, or on any frame of
		// fade-out-fast, and is clamped at 0; starting from 0.5, that takes half a second.
		if (m_isFadingOut && m_king.bubbleShield.isActive() && m_king.bubbleShield.alpha > 0f)
		{
			if ((m_king.animator.CurrentAnimationName.Equals("fade-out") && m_king.animator.CurrentFrame >= 8) || m_king.animator.CurrentAnimationName.Equals("fade-out-fast"))
			{
				m_king.bubbleShield.alpha -= p_delta;

				if (m_king.bubbleShield.alpha < 0f)
					m_king.bubbleShield.alpha = 0f;
			}
		}
		// During fade-in, alpha rises from frame 4 back up to a cap of 0.5.
		if (m_isFadingIn && m_king.bubbleShield.isActive() && m_king.bubbleShield.alpha < 0.5f && m_king.animator.CurrentFrame >= 4)
		{
			m_king.bubbleShield.alpha += p_delta;

			if (m_king.bubbleShield.alpha > 0.5f)
				m_king.bubbleShield.alpha = 0.5f;
		}
	}

	private void fadeOut()
	{
		m_isFadingOut = true;

		if (m_fadeCount == 0)
		{
			m_king.animator.Play("fade-out", fadeIn);
		}
		else if (m_fadeCount + 1 >= m_timesToFade)
		{
			m_king.animator.Play("fade-out-fast", fadeIn);
		}
		else
		{
			m_king.animator.Play("fade-out-fast", fadeIn);
		}
	}

	private void fadeIn()
	{
		m_isFadingOut = false;
		m_isFadingIn = true;

		Player player = m_gameController.player;
		Vector2 position = player.position;

		if (m_fadeCount < m_timesToFade - 1)
		{
			while (Vector2.Distance(position, player.position) <= MIN_PLAYER_DISTANCE || Vector2.Distance(position, m_king.position) <= 1f)
			{
				position = m_fadePositions[Random.Range(0, m_fadePositions.Length)];
			}
		}
		else
		{
			position = m_king.getPredefinedPosition();
		}

		m_king.position = position;
		m_king.animator.Play("fade-in", OnFadeIn);
	}

	private void OnFadeIn()
	{
		m_isFadingIn = false;
		m_isFadingOut = false;
		m_fadeCount++;
		if (m_fadeCount >= m_timesToFade)
		{
			m_king.changeState(m_king.nextState);
		}
		else
		{
			fadeOut();
		}
	}

	/// <summary>
	/// Returns false while a fade runs; otherwise true when the player is within 1 unit, or once
	/// the wait reaches WAIT_TIME_BETWEEN_FADES, which at 0 means the first idle update.
	/// </summary>
	private bool shouldFadeOut(float p_delta)
	{
		if (m_isFadingIn || m_isFadingOut)
			return false;

		Player player = m_gameController.player;
		float distance = Vector2.Distance(player.position, m_king.position);
		if (distance <= 1f)
			return true;
		else
		{
			m_waitTimer += p_delta;
			if (m_waitTimer >= WAIT_TIME_BETWEEN_FADES)
			{
				m_waitTimer = 0f;
				return true;
			}
			else
				return false;
		}
	}
}
