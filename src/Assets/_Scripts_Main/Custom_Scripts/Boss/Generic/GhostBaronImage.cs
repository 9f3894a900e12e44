/*
 * An image that either hovers in place or charges across the room. charge makes it a damager that
 * can't be hit and sends it straight along a direction until it passes x ±3.5, where it destroys
 * itself. damage disarms it and destroys it, after an explode animation if asked.
 */
using UnityEngine;

public class GhostBaronImage : EnemyEntity
{
	public enum State
	{
		NONE,
		HOVER,
		CHARGE
	}

	public const float HOVER_HEIGHT = 0.1f;
	public const float HOVER_SPEED = 3f;
	public const float OFF_SCREEN_X = 3.5f;

	[HideInInspector]
	public State currentState;

	private Vector2 m_direction;
	private float m_speed;
	private float m_hoverTime;
	private Vector2 m_hoverOrigin;

	// the baron spawns his images in the room's UNDEFINED group
	public override EntityType EntityType { get { return EntityType.UNDEFINED; } }

	public override void initialize()
	{
		base.initialize();
		currentState = State.NONE;
		m_hoverTime = 0f;
		// The hover bobs around the local position captured here.
		m_hoverOrigin = transform.localPosition;
	}

	public void charge(Vector2 p_direction, float p_speed)
	{
		m_direction = p_direction;
		m_speed = p_speed;
		// Facing flips when the image moves right.
		scaleX = p_direction.x > 0 ? -1 : 1;
		m_damager.active = true;
		m_hitBox.active = false;
		currentState = State.CHARGE;
		AudioController.Play("GhostKing-Reappear");
		m_animator.Play("charge");
	}

	public override void update(float p_deltaTime)
	{
		switch (currentState)
		{
			case State.HOVER:
				m_hoverTime += p_deltaTime;
				// Amplitude is 0.1 units at 3 radians per second, about 2.1 seconds per bob.
				transform.localPosition = m_hoverOrigin + Vector2.up * Mathf.Sin(m_hoverTime * HOVER_SPEED) * HOVER_HEIGHT;
				break;

			case State.CHARGE:
				position += m_direction * m_speed * p_deltaTime;
				if (Mathf.Abs(position.x) > OFF_SCREEN_X)
				{
					currentState = State.NONE;
					m_damager.active = false;
					destroy();
				}
				break;
		}
	}

	public void damage(bool p_explode)
	{
		currentState = State.NONE;
		m_damager.active = false;
		m_hitBox.active = false;

		if (p_explode)
		{
			AudioController.Play("GhostKing-Disappear");
			m_animator.Play("explode", destroy);
		}
		else
		{
			destroy();
		}
	}
}
