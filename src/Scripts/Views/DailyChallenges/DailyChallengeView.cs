/*
 * Shows a single daily challenge by activating one state container from m_challengeViewContainers
 * and relays that container's button presses as the Rerolled and Claimed events. refresh picks the
 * container from the challenge state: index 2 when claimed, 1 when count has reached maxCount, and
 * 0 otherwise. setupReroll instead shows index 3 and raises the canvas sorting order.
 * animateReroll stores a replacement challenge, pulses container 3, and only then pushes the new
 * challenge to every container. Initialize must run before SetDailyChallenge, because it caches
 * the Canvas that refresh and setupReroll write to.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class DailyChallengeView : ViewComponent {
	public const int SORTING_ORDER_DEFAULT = 251;
	/// <summary>
	/// The higher order draws this view above the default layer while a reroll is in progress;
	/// refresh restores 251.
	/// </summary>
	public const int SORTING_ORDER_REROLL = 280;

	// Members.
	public List<DailyChallengeViewContainer> m_challengeViewContainers;
	
	// Member delegates/events.
	public event System.Action<DailyChallengeView> Rerolled = delegate { };
	/// <summary>
	/// Raised only after OnClaimPressed has updated the completion count and achievements.
	/// </summary>
	public event System.Action<DailyChallengeView> Claimed = delegate { };
	
	// Internal.
	protected DailyChallengeState m_challenge = null;
	public DailyChallengeState challenge {
		get { return m_challenge; }
	}
	
	protected Canvas m_canvas;
	public Canvas canvas {
		get { return m_canvas; }
	}
	
	//-------------------------------------------------------------------------------------------//
	// Base class implementations.                                                               //
	//-------------------------------------------------------------------------------------------//
	public override void Initialize() {
		base.Initialize();
		for(int i=0; i<m_challengeViewContainers.Count; ++i) {
			m_challengeViewContainers[i].Initialize();
			
			// Update buttons.
			m_challengeViewContainers[i].rerollAction -= OnRerollPressed;
			m_challengeViewContainers[i].claimAction -= OnClaimPressed;
			m_challengeViewContainers[i].rerollAction += OnRerollPressed;
			m_challengeViewContainers[i].claimAction += OnClaimPressed;
		}
		
		// Cached here; refresh and setupReroll dereference it, so neither may run before
		// Initialize.
		m_canvas = GetComponent<Canvas>();
	}
	
	//-------------------------------------------------------------------------------------------//
	// Sets.                                                                                     //
	//-------------------------------------------------------------------------------------------//
	public virtual void SetDailyChallenge(DailyChallengeState p_challenge) {
		m_challenge = p_challenge;
		
		// Send entry information onwards.
		for(int i=0; i<m_challengeViewContainers.Count; ++i) {
			// Every container receives the state, including hidden ones, and each refreshes
			// itself, so whichever container refresh shows is already current.
			m_challengeViewContainers[i].setDailyChallenge(m_challenge);
		}
		
		refresh();
	}
	
	public virtual void refresh() {
		// Resets any reroll-mode sorting order set by setupReroll.
		m_canvas.sortingOrder = SORTING_ORDER_DEFAULT;
		
		for(int i=0; i<m_challengeViewContainers.Count; ++i) {
			m_challengeViewContainers[i].gameObject.SetActive(false);
		}
		
		// Show.
		if(m_challenge.claimed) {
			m_challengeViewContainers[2].gameObject.SetActive(true);
			m_challengeViewContainers[2].refresh();
		} else if(m_challenge.count >= m_challenge.maxCount) {
			m_challengeViewContainers[1].gameObject.SetActive(true);
			m_challengeViewContainers[1].refresh();
		} else {
			m_challengeViewContainers[0].gameObject.SetActive(true);
			m_challengeViewContainers[0].refresh();
		}
	}
	
	public void setupReroll() {
		m_canvas.sortingOrder = SORTING_ORDER_REROLL;
		
		for(int i=0; i<m_challengeViewContainers.Count; ++i) {
			m_challengeViewContainers[i].gameObject.SetActive(false);
		}
		
		// Show.
		m_challengeViewContainers[3].gameObject.SetActive(true);
		m_challengeViewContainers[3].refresh();
	}
	//-------------------------------------------------------------------------------------------//
	
	public void animateReroll(DailyChallengeState p_challenge) {
		// Stored now, but the containers only receive it at the end of the coroutine, so the old
		// text stays visible during the pulse.
		m_challenge = p_challenge;
		
		// Play audio.
		AudioController.Play("UI-ChallengeReroll");
		
		// Play fancy animation.
		StartCoroutine(animateReroll());
	}
	
	private IEnumerator animateReroll() {
		// Timeline: grows to 1.3 scale over 1 s, waits 1.3 s, bounces back over 0.5 s, and 0.3 s
		// into that bounce (1.6 s total) swaps the content. RerollChallengePopup re-enables its
		// buttons after the same 1.6 s.
		m_challengeViewContainers[3].transform.DOScale(Vector3.one * 1.3f, 1);
		
		yield return new WaitForSeconds(1.3f);
		
		m_challengeViewContainers[3].transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce);
		
		yield return new WaitForSeconds(0.3f);
		
		for(int i = 0; i < m_challengeViewContainers.Count; ++i){
			// Visibility is not changed, so container 3 stays shown with the new content.
			m_challengeViewContainers[i].setDailyChallenge(m_challenge);
		}
	}
	
	//-------------------------------------------------------------------------------------------//
	// Event handlers.                                                                           //
	//-------------------------------------------------------------------------------------------//
	private void OnRerollPressed() {
		this.Rerolled(this);
	}
	
	private void OnClaimPressed() {
		// Bookkeeping.
		m_dataController.playerData.totalDailyChallengesCompleted++;
		m_achievementsController.OnDailyChallengeCompleted();
		
		this.Claimed(this);
	}
}
