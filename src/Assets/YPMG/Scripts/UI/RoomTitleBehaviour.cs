/*
 * Shows a room title as a texture on a WavySprite and animates the change from one title to the
 * next. setRoomTitle swaps the texture straight away and resets the tint and wave.
 * animateRoomTitle runs a roughly 4 s sequence: about 2 s of wave and fade on the old title, then
 * the swap through setRoomTitle, then 2 s in which the wave force is tweened to zero. The tweens
 * and waits share the same 2.0 s duration so each phase ends together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class RoomTitleBehaviour : ViewComponent {
	/*============================================================================*/
	/* CONSTANTS                                                                */
	/*============================================================================*/
	
	// logic
	public const float MAX_WAVE_SPEED = 5.0f;
	/// <summary>
	/// This is the wave force applied at the start of each phase. It is tweened down to 0 during
	/// the second phase.
	/// </summary>
	public const float MAX_WAVE_POWER = 0.5f;
	
	/*============================================================================*/
	/* PROPERTIES                                                                 */
	/*============================================================================*/
	
	// private UI
	public WavySprite m_roomTitle;
	/// <summary>
	/// Titles are indexed by room. The index passed to setRoomTitle must be within this list, or
	/// the list indexer throws.
	/// </summary>
	public List<Texture2D> m_roomTitles;

	/*============================================================================*/
	/* PUBLIC                                                                     */
	/*============================================================================*/

	public void setRoomTitle(int p_index)
	{
		// setRoomTitle resets the tint to opaque white and stops the wave, so a direct call shows
		// the title static and fully visible.
		m_roomTitle.texture = m_roomTitles[p_index];

		m_roomTitle.tint = Color.white;
		m_roomTitle.waveSpeed = 0.0f;
		m_roomTitle.waveForce = 0.0f;
	}

    public void animateRoomTitle(int p_nextIndex)
	{
        // Nothing stops an earlier call, so overlapping calls run two routines that write the same
        // wave and tint values.
        StartCoroutine(animateRoomTitleRoutine(p_nextIndex));
	}

	private IEnumerator animateRoomTitleRoutine(int p_nextIndex)
	{
		// Wave animation
		m_roomTitle.waveSpeed = MAX_WAVE_SPEED;
		m_roomTitle.waveForce = MAX_WAVE_POWER;

		// fade
		DOTween.To(() => m_roomTitle.tint.a,
								x => m_roomTitle.tint = new Color(1f, 1f, 1f, x),
								0f, 2.0f);

		// The wait matches the 2.0 s fade, so the texture is swapped after the fade-out tween has
		// had its full duration.
		yield return new WaitForSeconds(2.0f);
		
		// setRoomTitle zeroes the wave, so the two lines below must come after it to start the
		// second wave phase.
		setRoomTitle(p_nextIndex);

		// Wave animation
		m_roomTitle.waveSpeed = MAX_WAVE_SPEED;
		m_roomTitle.waveForce = MAX_WAVE_POWER;

		// Only the force is tweened to zero. The speed stays at MAX_WAVE_SPEED until the routine
		// zeroes both at the end.
		DOTween.To(() => m_roomTitle.waveForce,
				x => m_roomTitle.waveForce = x,
				0f, 2.0f);

		// fade
		DOTween.To(() => m_roomTitle.tint.a,
				x => m_roomTitle.tint = new Color(1f, 1f, 1f, x),
				1f, 2.0f);
	
		yield return new WaitForSeconds(2.0f);

		// This leaves the title static after the 2 s phase, matching the state setRoomTitle
		// produces.
		m_roomTitle.waveSpeed = 0;
		m_roomTitle.waveForce = 0;
	}	
}
