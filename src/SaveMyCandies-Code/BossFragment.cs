/*
 * Moves a boss fragment: moveToRevealPosition slides it to a target at a fixed speed, then update
 * makes it bob around that target until stopHover, or until despawn plays its animation and
 * destroys it.
 */
using UnityEngine;

public class BossFragment : Entity
{
	public const float HOVER_HEIGHT = 0.1f;
	public const float HOVER_SPEED = 4f;

	[HideInInspector]
	public bool move;

	private Vector2 m_target;
	private float m_speed;
	private bool m_hovering;
	private float m_hoverTime;

	public override void initialize()
	{
		base.initialize();
		move = false;
		m_hovering = false;
		m_overrideUpdate = true;	// moves during the boss death state too
		m_animator.Play("idle");
	}

	public void transformToLight()
	{
		AudioController.Play("GetItem");
		m_animator.Play("transform-light", () => { m_animator.Play("light"); });
	}

	public void moveToRevealPosition(Vector2 p_position, float p_speed)
	{
		m_target = p_position;
		m_speed = p_speed;
		m_hovering = false;
		move = true;
	}

	public void stopHover()
	{
		m_hovering = false;
		// While the fragment is still moving, the slide goes on and hovering starts again on
		// arrival.
		if (!move)
			position = m_target;
	}

	public void despawn()
	{
		move = false;
		m_hovering = false;
		m_animator.Play("despawn", () => destroy());
	}

	public override void update(float p_deltaTime)
	{
		base.update(p_deltaTime);

		if (move)
		{
			position = Vector2.MoveTowards(position, m_target, m_speed * p_deltaTime);
			if (Vector2.Distance(position, m_target) < 0.01f)
			{
				position = m_target;
				move = false;
				m_hovering = true;
				m_hoverTime = 0f;
			}
		}
		else if (m_hovering)
		{
			m_hoverTime += p_deltaTime;
			// Example: at HOVER_SPEED 4 one bob takes 2π/4 ≈ 1.57 s and reaches 0.1 above and
			// below the target.
			position = m_target + Vector2.up * Mathf.Sin(m_hoverTime * HOVER_SPEED) * HOVER_HEIGHT;
		}
	}
}
