/*
 * Pushes a Rigidbody2D toward a first point and then a second one. The force is proportional to
 * the remaining offset and to frame time, so the push weakens near each target. A leg ends when
 * the object is within 0.1 units of its point. Initialize must run before Update, because it
 * fetches the body. After the second leg the object destroys itself in the same frame that
 * finished turns true.
 */
using UnityEngine;

public class VelocityMoveRewardView : ViewComponent {
	public float m_speed;

	Rigidbody2D m_body;

	bool m_update;

	Vector2 m_p0;
	Vector2 m_p1;

	bool m_moveP0;
	bool m_moveP1;
	bool m_finished;

	public bool finished {
		get {
			return m_finished;
		}
	}

	public override void Initialize ()
	{
		base.Initialize ();

		m_moveP0 = false;
		m_moveP1 = false;

		m_finished = false;
		m_body = GetComponent<Rigidbody2D> ();
	}

	public void move (Vector2 p_pos0, Vector2 p_pos1)
	{
		m_moveP0 = true;
		m_moveP1 = false;
		m_finished = false;
		m_p0 = p_pos0;
		m_p1 = p_pos1;
	}

	public void Update ()
	{
		if (m_moveP0) {
			Vector2 p0Direction = (m_p0 - (Vector2)transform.position);
			m_body.AddForce (p0Direction * m_speed * Time.deltaTime);

			if (Vector2.Distance (m_p0, transform.position) < 0.1f) {
				m_moveP0 = false;
				m_moveP1 = true;
			}
		}

		if (m_moveP1) {
			Vector2 p1Direction = (m_p1 - (Vector2)transform.position);
			m_body.AddForce (p1Direction * m_speed * Time.deltaTime);

			if (Vector2.Distance (m_p1, transform.position) < 0.1f) {
				m_moveP0 = false;
				m_moveP1 = false;
				m_finished = true;
			}
		}

		if (m_finished) {
			Destroy (gameObject);
		}
	}
}
