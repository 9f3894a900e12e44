/*
 * Moves the child NecroSpirit objects as one entity along a direction at a set speed until the
 * group has passed fully below the screen. It also exposes the first spirit's animation frames and
 * pauses all spirits.
 */
using UnityEngine;
using DigitalRuby.Tween;

public class NecroSpiritFormation : Entity {

	private float m_height;
	private bool m_move;
	private float m_speed;
	private Vector2 m_direction;
	private NecroSpirit[] m_spirits;

	private float m_screenHeight;

	public bool moving {get{return m_move;}}
	public float height {get{return m_height;}}

	public int currentAnimFrame {get{return m_spirits[0].animator.CurrentFrame;}}
	public int totalAnimFrames {get{return m_spirits[0].animator.CurrentFrameCount;}}

	public override void initialize() {
		base.initialize();

		m_move = false;

		m_spirits = GetComponentsInChildren<NecroSpirit>(true);
		float h = 0f;
		for(int i=0; i<m_spirits.Length; i++) {
			m_spirits[i].initialize();
			if (h < m_spirits[i].position.y)
				h = m_spirits[i].position.y;
		}

		m_screenHeight = m_viewController.screenHeight * 0.5f;
		// Height runs from the origin to the highest spirit, plus 0.5. An origin y of 5 and a top
		// spirit at y 7 give 2.5. Because h starts at 0, spirits that are all below zero count as
		// 0.
		m_height = h - position.y + 0.5f;
	}

	public void startMove(float p_speed, Vector2 p_direction, int p_startAnimFrom) {
		m_move = true;
		m_speed = p_speed;
		m_direction = p_direction;

		for(int i=0; i<m_spirits.Length; i++) {
			m_spirits[i].startMove(p_startAnimFrom);
		}
	}

	public override void update(float p_deltaTime) {
		if (m_move)
			move(p_deltaTime);
	}

	private void move(float p_deltaTime) {
		position += m_direction * m_speed * p_deltaTime;
		// m_screenHeight is half the screen, so this stops once the top edge is below the lower
		// screen edge.
		if (position.y < -(m_screenHeight + m_height))
			m_move = false;
	}

	public void OnPause() {
		for(int i=0; i<m_spirits.Length; i++) {
			m_spirits[i].animator.paused = true;
		}
	}

	public void OnUnPause() {
		for(int i=0; i<m_spirits.Length; i++) {
			m_spirits[i].animator.paused = false;
		}
	}
}
