/*
 * Launches NecroSpiritFormation children from a pool, chosen at random and one at a time, until
 * the requested count has started. Each formation goes back to the pool, reset to the top edge and
 * deactivated, once it stops moving. A new formation starts only after the previous one's top
 * drops to m_minHeight, and it continues the animation one frame past the last one. moving turns
 * false when no formation is still moving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DigitalRuby.Tween;

public class NecroSpiritMaster : Entity {

	private bool m_move;
	private float m_speed;
	private Vector2 m_direction;

	private int m_formationCount;

	private NecroSpiritFormation m_lastFormation;
	private NecroSpiritFormation[] m_formations;
	private List<NecroSpiritFormation> m_nonMovingFormations;
	private List<NecroSpiritFormation> m_movingFormations;

	private float m_minHeight;

	public bool moving {get{return m_move;}}

	public override void initialize() {
		base.initialize();

		position = Vector2.zero;

		m_nonMovingFormations = new List<NecroSpiritFormation>();
		m_movingFormations = new List<NecroSpiritFormation>();

		m_formations = GetComponentsInChildren<NecroSpiritFormation>(true);
		for(int i=0; i<m_formations.Length; i++) {
			m_formations[i].position = new Vector2(0f, m_viewController.screenHeight * 0.5f);
			m_formations[i].initialize();
			m_formations[i].gameObject.SetActive(false);
			m_nonMovingFormations.Add(m_formations[i]);
		}

		// With a height of 2.5, a formation starting at the top edge must travel 2.5 + 1.5 = 4
		// units before the next one launches.
		m_minHeight = m_viewController.screenHeight * 0.5f - 1.5f;
	}

	public void startMove(int p_formations, float p_speed, Vector2 p_direction) {
		m_move = true;
		m_formationCount = p_formations;
		m_speed = p_speed;
		m_direction = p_direction;
		startMovingRandomFormation();
	}

	public override void update(float p_deltaTime) {
		if (m_move) {
			if (m_formationCount > 0) {
				if (m_lastFormation.position.y + m_lastFormation.height <= m_minHeight)
					startMovingRandomFormation();
			}

			// Walking backwards keeps the indices still to be visited valid while RemoveAt shifts
			// later items.
			for(int i=m_movingFormations.Count-1; i>-1; i--) {
				var f = m_movingFormations[i];
				if (!f.moving) {
					m_movingFormations.RemoveAt(i);
					f.position = new Vector2(0f, m_viewController.screenHeight*0.5f);
					f.gameObject.SetActive(false);
					m_nonMovingFormations.Add(f);
				}
			}

			if (m_movingFormations.Count <= 0)
				m_move = false;
		}
	}

	private void startMovingRandomFormation() {
		int animFrame = 0;
		int totalAnimFrames = 0;
		if (m_lastFormation) {
			animFrame = m_lastFormation.currentAnimFrame + 1;
			totalAnimFrames = m_lastFormation.totalAnimFrames;
			// The frame wraps to 0 at the end of the animation, so the new formation never starts
			// past the last frame.
			if (animFrame >= totalAnimFrames)
				animFrame = 0;
		}
		// The pool must not be empty. Random.Range with ints excludes the upper bound, so any
		// pooled formation can be picked.
		m_lastFormation = m_nonMovingFormations[UnityEngine.Random.Range(0, m_nonMovingFormations.Count)];
		m_nonMovingFormations.Remove(m_lastFormation);
		m_movingFormations.Add(m_lastFormation);
		m_lastFormation.gameObject.SetActive(true);
		m_lastFormation.startMove(m_speed, m_direction, animFrame);
		m_formationCount--;
	}

	public void OnPause() {
		for (int i = 0; i < m_formations.Length; i++)
			m_formations [i].OnPause ();
	}

	public void OnUnPause() {
		for (int i = 0; i < m_formations.Length; i++)
			m_formations [i].OnUnPause ();
	}
}
