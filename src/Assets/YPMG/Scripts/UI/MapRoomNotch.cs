/*
 * Drives one room marker on a map: it shows the room as plain, selected or completed, and can play
 * a completion animation. setState is the single place that maps a State to sprites and to which
 * child images are visible. animateCompleteRoutine drives the blink through setState and then
 * settles on COMPLETE. The finished flag stays false from the start of animateComplete until the
 * last wait ends, so callers can poll it to know when the animation is over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Initialize must run before the first setState call that relies on a reset m_finished. It leaves
/// the notch in State.NONE.
/// </summary>
public class MapRoomNotch : ViewComponent {
	public enum State {
		NONE,
		COMPLETE,
		SELECTED
	}

	/*============================================================================*/
	/* CONSTANTS                                                                  */
	/*============================================================================*/

	// logic
	public const int MAX_BLINK_TIMES = 10;

	/*============================================================================*/
	/* PROPERTIES                                                                 */
	/*============================================================================*/

	// private UI
	public Image m_roomBox;
	/// <summary>
	/// The number image is hidden in COMPLETE so the check mark appears in its place.
	/// </summary>
	public Image m_roomNumber;
	public Image m_checkMark;

	/// <summary>
	/// Sprite pairs that setState swaps between: the "Default" pair is used in NONE and COMPLETE,
	/// and the "Selected" pair only in SELECTED.
	/// </summary>
	[Space]
	public Sprite m_roomBoxDefault;
	public Sprite m_roomBoxSelected;
	[Space]
	public Sprite m_roomNumberDefault;
	public Sprite m_roomNumberSelected;

	// private
	private bool m_finished;
	/// <summary>
	/// This is written only by setState, which reapplies all visuals from it each time, so the view
	/// never mixes two states.
	/// </summary>
	private State m_state;

	/*============================================================================*/
	/* ACCESSORS                                                                  */
	/*============================================================================*/

	public bool finished { get { return m_finished; } }

	/*============================================================================*/
	/* PUBLIC                                                                     */
	/*============================================================================*/

	public override void Initialize()
	{
		// init
		base.Initialize();
		m_finished = false;

		setState(State.NONE);
	}

	public void setState(State p_state)
	{
		m_state = p_state;

		if (m_state == State.NONE) {
			m_roomBox.sprite = m_roomBoxDefault;
			m_roomNumber.gameObject.SetActive(true);
			m_roomNumber.sprite = m_roomNumberDefault;
			m_checkMark.gameObject.SetActive(false);
		}
		else if (m_state == State.COMPLETE) {
			m_roomBox.sprite = m_roomBoxDefault;
			m_roomNumber.gameObject.SetActive(false);
			// The number sprite is still reset while the image is hidden, so a later switch back
			// to NONE or SELECTED shows a consistent sprite.
			m_roomNumber.sprite = m_roomNumberDefault;
			m_checkMark.gameObject.SetActive(true);
		}
		else {
			m_roomBox.sprite = m_roomBoxSelected;
			m_roomNumber.gameObject.SetActive(true);
			m_roomNumber.sprite = m_roomNumberSelected;
			m_checkMark.gameObject.SetActive(false);
		}
	}

	public virtual void animateComplete()
	{
		// The coroutine runs on this MonoBehaviour, so it stops if the object is disabled or
		// destroyed before it finishes, and m_finished then stays false.
		StartCoroutine(animateCompleteRoutine());
	}

	/*============================================================================*/
	/* PRIVATE                                                                    */
	/*============================================================================*/

	private IEnumerator animateCompleteRoutine()
	{
		// Cleared first so a poller started during a second call does not see the true left by an
		// earlier run.
		m_finished = false;

		// Blink light
		for (int i = 0; i < MAX_BLINK_TIMES; ++i) {
			// Even steps highlight and odd steps restore. With 10 steps of 0.1 s, the blink lasts
			// about 1 s, and the last step (i = 9) leaves NONE just before COMPLETE is applied.
			if (i % 2 == 0) {
				setState(State.SELECTED);
			}
			else {
				setState(State.NONE);
			}

			yield return new WaitForSeconds(0.1f);
		}

		setState(State.COMPLETE);

		// MAX_BLINK_TIMES is reused here as the punch vibrato, so it also controls how many times
		// the check mark bounces within the 0.25 s punch.
		m_checkMark.rectTransform.DOPunchAnchorPos(Vector2.up * 10, 0.25f, MAX_BLINK_TIMES).SetEase(Ease.OutBounce);
		m_effectsController.ScreenShake(1f);
		
		// This wait matches the 0.25 s punch duration, so finished turns true only once the bounce
		// has run its course.
		yield return new WaitForSeconds(0.25f);
		m_finished = true;
	}
}
