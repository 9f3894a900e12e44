/*
 * Animates an item icon that rises above the king, holds for m_holdTime, then flies back into him,
 * after which the king plays absorb-treasure. initialize must run before startAbsorb, and update
 * advances the phases.
 */
using UnityEngine;

public class PhantomKingOmegaTreasure : MonoBehaviour
{
	private enum Phase { NONE, RISE, HOLD, ABSORB }

	public SpriteRenderer m_icon;
	public float m_riseHeight = 1.25f;
	public float m_speed = 2f;
	public float m_holdTime = 0.5f;

	private PhantomKingOmega m_king;
	private Phase m_phase;
	private Vector2 m_target;
	private float m_timer;

	public void initialize(PhantomKingOmega p_king)
	{
		m_king = p_king;
		m_phase = Phase.NONE;
		m_icon.gameObject.SetActive(false);
	}

	public void startAbsorb(string p_icon)
	{
		AudioController.Play("GetItem");
		m_icon.sprite = ResourceManager.GetIcon(p_icon);
		m_icon.gameObject.SetActive(true);
		m_icon.transform.position = m_king.position;
		// The rise target is fixed at start; the absorb phase chases the king's current position.
		m_target = m_king.position + Vector2.up * m_riseHeight;
		m_phase = Phase.RISE;
	}

	public void update(float p_delta)
	{
		switch (m_phase)
		{
			case Phase.RISE:
				if (moveIcon(m_target, p_delta))
				{
					m_phase = Phase.HOLD;
					m_timer = m_holdTime;
				}
				break;

			case Phase.HOLD:
				m_timer -= p_delta;
				if (m_timer <= 0f)
					m_phase = Phase.ABSORB;
				break;

			case Phase.ABSORB:
				if (moveIcon(m_king.position, p_delta))
				{
					m_phase = Phase.NONE;
					m_icon.gameObject.SetActive(false);
					m_king.animator.Play("absorb-treasure");
				}
				break;
		}
	}

	private bool moveIcon(Vector2 p_target, float p_delta)
	{
		Vector2 next = Vector2.MoveTowards(m_icon.transform.position, p_target, m_speed * p_delta);
		m_icon.transform.position = next;
		// Arrival means within 0.01 units; MoveTowards covers m_speed units per second.
		return Vector2.Distance(next, p_target) < 0.01f;
	}
}
