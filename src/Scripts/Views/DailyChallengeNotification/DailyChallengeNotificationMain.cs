/*
 * Slides a daily challenge banner down into view, keeps it there for WAIT_TIME seconds, then
 * slides it back out. The player can also tap it to open or drag it to move it. Initialize must
 * run first, because it records the on-screen and off-screen positions and hooks up the open
 * button. showNotification fills the shared DailyChallengeViewContainer, tweens the banner in and
 * starts the hide timer, which Update advances. The drag handlers stop both the tween and the
 * timer, move the banner between the two positions, and hide it on release if the pointer ended
 * above where it started.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DailyChallengeNotificationMain : ViewComponent, IBeginDragHandler, IDragHandler, IEndDragHandler {
	/// <summary>
	/// Seconds before Update hides the banner; hideNotification also compares against it to pick
	/// its ease.
	/// </summary>
	public const float WAIT_TIME = 4.0f;

	// Members.
	public DailyChallengeViewContainer m_challengeView = null;
	public Button m_openButton = null;
	
	// Member delegates/events.
	public event System.Action openAction = delegate { };
	
	// Private variables
	private Tweener m_showTween = null;
	/// <summary>
	/// Resting on-screen position as laid out in the scene; m_outPosition keeps the same x and uses
	/// the banner height as y, e.g. height 200 gives (x, 200).
	/// </summary>
	private Vector2 m_inPosition;
	private Vector2 m_outPosition;
	
	/// <summary>
	/// True only while Update should count toward the automatic hide; hideNotification and
	/// OnBeginDrag clear it.
	/// </summary>
	private bool m_updateHide = false;
	private float m_hideTimer = 0;
	
	// Drag related.
	private float m_originY = 0;
	/// <summary>
	/// Banner y at drag start; OnDrag adds the scaled pointer movement to this value rather than to
	/// the live position.
	/// </summary>
	private float m_viewY = 0;
	
	//-------------------------------------------------------------------------------------------//
	// Base class implementations.                                                               //
	//-------------------------------------------------------------------------------------------//
	public override void Initialize() {
		base.Initialize();
		m_challengeView.Initialize();
		
		// Set position to off screen.
		m_inPosition = m_challengeView.rect.anchoredPosition;
		// The banner's own height serves as the off-screen y, so the out position depends on the
		// rect size at Initialize time.
		m_outPosition = new Vector2(m_inPosition.x, m_challengeView.rect.sizeDelta.y);
		m_challengeView.rect.anchoredPosition = m_outPosition;
		
		// Button listener.
		m_openButton.onClick.AddListener(OnOpenButton);
	}
	
	//-------------------------------------------------------------------------------------------//
	// Event handlers.                                                                           //
	//-------------------------------------------------------------------------------------------//
	private void OnOpenButton() {
		// Hide before raising openAction, so the banner slides away when tapped.
		hideNotification();
		this.openAction();
	}

	public void showNotification(DailyChallengeState p_challenge) {
		// Killing a running slide-in lets a repeated call restart cleanly from the out position
		// instead of two tweens competing.
		if(m_showTween != null && m_showTween.IsActive()) m_showTween.Kill();
		
		// Setup.
		AudioController.Play("Pickup-Heart");
		m_challengeView.rect.anchoredPosition = m_outPosition;
		m_challengeView.setDailyChallenge(p_challenge);
		// OutBack overshoots slightly past the resting y before settling over one second.
		m_showTween = m_challengeView.rect.DOAnchorPosY(m_inPosition.y, 1.0f).SetEase(Ease.OutBack);
		
		// Setup hide timer.
		m_updateHide = true;
		// Resetting to zero gives each new notification the full WAIT_TIME.
		m_hideTimer = 0;
		
		// OnBeginDrag disables the button, so it is re-enabled here for each new showing.
		m_openButton.interactable = true;
	}
	
	public void hideNotification() {
		// Cleared first so Update does not call this method again on every following frame.
		m_updateHide = false;
		// Animate.
		Ease easeType = m_hideTimer >= WAIT_TIME ? Ease.InBack : Ease.Linear;
		m_challengeView.rect.DOAnchorPosY(m_outPosition.y, 0.25f).SetEase(easeType);
	}
	
	//-------------------------------------------------------------------------------------------//
	// Update.                                                                                   //
	//-------------------------------------------------------------------------------------------//
	private void Update() {
		// Keep timer.
		if(m_updateHide) {
			// Time.deltaTime is scaled time, so a time scale of 0 also freezes the countdown.
			m_hideTimer += Time.deltaTime;
			
			// Hide when ready.
			if(m_hideTimer >= WAIT_TIME) {
				hideNotification();
			}
		}
	}
	
	//-------------------------------------------------------------------------------------------//
	// Drag handlers.                                                                            //
	//-------------------------------------------------------------------------------------------//
	public void OnBeginDrag(PointerEventData p_pointer) {
		// Stops the slide-in so the tween cannot overwrite the position set by OnDrag.
		if(m_showTween != null && m_showTween.IsActive()) m_showTween.Kill();
		
		// Stop update.
		m_updateHide = false;
		
		// Save for clamp.
		m_originY = p_pointer.position.y;
		m_viewY = m_challengeView.rect.anchoredPosition.y;
		
		// Make sure to disable the button.
		m_openButton.interactable = false;
	}
	
	public void OnDrag(PointerEventData p_pointer) {
		// Converts screen pixels to the view controller's target width units; e.g. target width
		// 1080 on a 540-pixel screen gives ratio 2, so a 10-pixel drag moves the banner 20 units.
		float ratio = m_viewController.targetScreenSize.x / Screen.width;
		float distance = (p_pointer.position.y - m_originY) * ratio;
		
		// Clamp.
		float x = m_inPosition.x;
		// Clamping keeps the banner between its resting and hidden positions, so it cannot be
		// pulled past either end.
		float y = Mathf.Clamp(m_viewY + distance, m_inPosition.y, m_outPosition.y);
		
		// Set.
		m_challengeView.rect.anchoredPosition = new Vector2(x, y);
	}
	
	public void OnEndDrag(PointerEventData p_pointer) {
		// Hide if user pulls it up.
		m_updateHide = true;
		// Raw pixels are used without scaling, because only the sign matters here.
		float distance = p_pointer.position.y - m_originY;
		
		// Any upward release, even by one pixel, hides the banner; a downward or zero move leaves
		// it in place.
		if(distance > 0) {
			hideNotification();
		}
	}
}
