/*
 * Draws a horizontal damaging beam from each enabled slicer toward the far wall: slicers left of x
 * 0 aim at +WALL_X, the rest at −WALL_X. All instances share a static registry.
 * checkForOtherSlicers stops a beam at the nearest other enabled, active slicer on the same row in
 * its direction. setBeam gives the sprite and the collider the same size and centres them halfway
 * along the beam.
 */
using System.Collections.Generic;
using UnityEngine;

public class BookwormSkullEyeSlice : MonoBehaviour
{
	public const float WALL_X = 2.15625f;
	public const float SAME_ROW_DISTANCE = 0.1f;

	private static List<BookwormSkullEyeSlice> s_slicers = new List<BookwormSkullEyeSlice>();

	public SpriteAnimation m_slicer;
	public Damager m_slicerDamager;
	public float m_beamHeight = 0.1875f;

	[HideInInspector]
	public bool slicingEnabled;

	public void initialize()
	{
		slicingEnabled = false;
		hideSlicer();
		// Registers once even if initialize runs again; OnDisable removes the entry.
		if (!s_slicers.Contains(this))
			s_slicers.Add(this);
	}

	public void setupSlicer()
	{
		if (!slicingEnabled)
		{
			hideSlicer();
			return;
		}

		m_slicer.gameObject.SetActive(true);
		m_slicer.Play("spawn", () => { m_slicer.Play("idle"); });
		m_slicerDamager.boxCollider.enabled = true;
		setBeam(transform.position.x < 0f ? WALL_X : -WALL_X);
	}

	public void checkForOtherSlicers()
	{
		if (!slicingEnabled)
			return;

		Vector2 pos = transform.position;
		float end = pos.x < 0f ? WALL_X : -WALL_X;
		float direction = Mathf.Sign(end - pos.x);

		for (int i = 0; i < s_slicers.Count; i++)
		{
			BookwormSkullEyeSlice other = s_slicers[i];
			if (other == this || !other || !other.slicingEnabled || !other.gameObject.activeInHierarchy)
				continue;

			Vector2 otherPos = other.transform.position;
			// Slicers count as on the same row within 0.1 units vertically.
			if (Mathf.Abs(otherPos.y - pos.y) > SAME_ROW_DISTANCE)
				continue;

			float dx = otherPos.x - pos.x;
			// Worked example: from x −1 the wall end is 2.15625; another slicer at 0.5 gives dx
			// 1.5 < 3.15625, so the beam ends at 0.5.
			if (Mathf.Sign(dx) == direction && Mathf.Abs(dx) < Mathf.Abs(end - pos.x))
				end = otherPos.x;
		}

		setBeam(end);
	}

	private void setBeam(float p_endX)
	{
		// Signed width: from −1 to 0.5 gives 1.5, so the size is 1.5 × m_beamHeight at local
		// offset 0.75.
		float width = p_endX - transform.position.x;
		Vector2 size = new Vector2(Mathf.Abs(width), m_beamHeight);
		Vector2 offset = new Vector2(width * 0.5f, 0f);

		m_slicer.renderer.size = size;
		m_slicer.transform.localPosition = offset;
		m_slicerDamager.boxCollider.size = size;
		m_slicerDamager.boxCollider.offset = offset;
	}

	private void hideSlicer()
	{
		m_slicer.gameObject.SetActive(false);
		m_slicerDamager.boxCollider.enabled = false;
	}

	private void OnDisable()
	{
		// Clearing the flag and unregistering means other beams no longer stop at this one.
		slicingEnabled = false;
		s_slicers.Remove(this);
	}
}
