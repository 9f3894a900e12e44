/*
 * Fakes a spin about the vertical axis by ping-ponging the X scale between 0 and 1 at
 * m_rotateSpeed units per second. It starts from a random phase so that several instances fall out
 * of step.
 */
using System;
using UnityEngine;

public class Rotate3DEffect : ViewComponent {
	public float m_rotateSpeed = 1.0f;

	float m_rotation;
	float m_rotationDirection;

	void Start ()
	{
		m_rotation = UnityEngine.Random.Range (0.0f, 1.0f);
		m_rotationDirection = 1.0f;
	}

	void Update ()
	{
		transform.localScale = new Vector3 (m_rotation, 1.0f, 1.0f);
		m_rotation += Time.deltaTime * m_rotationDirection * m_rotateSpeed;
		if (m_rotation >= 1.0f) {
			m_rotationDirection = -1.0f;
		}
		if (m_rotation <= 0.0f) {
			m_rotationDirection = 1.0f;
		}
	}
}
