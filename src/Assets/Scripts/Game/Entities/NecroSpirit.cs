/*
 * Plays idle from a chosen frame, then restores the default start frame.
 */
using UnityEngine;

public class NecroSpirit : Entity {
	public void startMove(int p_startAnimFrom) {
		m_animator.playFrom = p_startAnimFrom;
		m_animator.Play("idle");
		m_animator.playFrom = 0;
	}
}
