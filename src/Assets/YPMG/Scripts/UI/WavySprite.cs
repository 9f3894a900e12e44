/*
 * Animates a wave effect by advancing a phase at waveSpeed per second and passing the phase and
 * waveForce to the sprite's material every frame; the tint setter also colours the renderer.
 */
using UnityEngine;

public class WavySprite : MonoBehaviour
{
	public SpriteRenderer m_renderer;
	[SerializeField] private Texture2D m_texture;
	[SerializeField] private Color m_tint = Color.white;
	public float waveSpeed;
	public float waveForce;

	private float m_phase;

	public Texture2D texture
	{
		get { return m_texture; }
		set { m_texture = value; }
	}

	public Color tint
	{
		get { return m_tint; }
		set
		{
			m_tint = value;
			m_renderer.color = value;
		}
	}

	private void Update()
	{
		m_phase += waveSpeed * Time.deltaTime;
		m_renderer.material.SetFloat("_WavePhase", m_phase);
		m_renderer.material.SetFloat("_WaveForce", waveForce);
	}
}
