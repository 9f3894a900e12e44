/*
 * Turns a scanline material's intensity on while enabled and to 0 when disabled, and scrolls its
 * offset in unscaled time, wrapping at 1.
 */
using UnityEngine;

public class ScanlinesEffect : MonoBehaviour
{
	public Material m_material;
	public float m_intensity = 0.25f;
	public float m_scrollSpeed = 0.1f;

	private float m_offset;

	void OnEnable()
	{
		m_material.SetFloat("_Intensity", m_intensity);
	}

	void OnDisable()
	{
		m_material.SetFloat("_Intensity", 0f);
	}

	void Update()
	{
		m_offset = (m_offset + m_scrollSpeed * Time.unscaledDeltaTime) % 1f;
		m_material.SetFloat("_Offset", m_offset);
	}
}
