/*
 * Renders one visual state of a daily challenge and turns its reroll and claim clicks into
 * rerollAction and claimAction events. Every widget reference is checked before use, so one
 * component serves layouts that lack some labels or buttons. setDailyChallenge must be called
 * before refresh, because refresh reads the stored state; each refresh also restarts an endless
 * glow pulse.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class DailyChallengeViewContainer : ViewComponent {
	// Members.
	public RectTransform m_container;
	public TextMeshProUGUI m_challengeDescription;
	public TextMeshProUGUI m_targetCounter;
	public TextMeshProUGUI m_soulPrizeAmount;
	public TextMeshProUGUI m_ectoplasmAmount;
	
	public Button m_rerollButton;
	public Button m_claimButton;
	
	public Animator m_fingerAnimator;
	public CanvasGroup m_fingerCanvasGroup;
	public CanvasGroup m_glowCanvas;
	
	// Member delegates/events.
	public event System.Action rerollAction = delegate {};
	public event System.Action claimAction = delegate {};
	
	// Private
	protected DailyChallengeState m_challenge = null;
	protected Tweener m_glowTween = null;
	protected Tweener fadeTween = null;
	
	//-------------------------------------------------------------------------------------------//
	// Base class implementations.                                                               //
	//-------------------------------------------------------------------------------------------//
	public override void Initialize() {
		base.Initialize();

		// Setup buttons.
		if(m_rerollButton) {
			// Removing before adding keeps exactly one listener when Initialize is called
			// repeatedly.
			m_rerollButton.onClick.RemoveListener(OnReroll);
			m_rerollButton.onClick.AddListener(OnReroll);
		}
		
		if(m_claimButton) {
			m_claimButton.onClick.RemoveListener(OnClaim);
			m_claimButton.onClick.AddListener(OnClaim);
		}

		// Runs only when the animator is present, passes TomUtils.isActive and has a controller to
		// play.
		if(m_fingerAnimator && TomUtils.isActive(m_fingerAnimator) && m_fingerAnimator.runtimeAnimatorController) {
			// Ends any earlier fade, so repeated Initialize calls do not stack fade tweens on the
			// finger.
			TweenUtility.Kill(fadeTween, true);
			m_fingerAnimator.Play("UpAndDown");
			// The finger starts invisible and fades in over 1 s after a 3 s delay; OnStart replays
			// UpAndDown as it appears, so the motion starts from the beginning.
			m_fingerCanvasGroup.alpha = 0.0f;
			fadeTween = m_fingerCanvasGroup.DOFade(1.0f, 1.0f)
				.SetDelay(3.0f)
				.OnStart(()=>{
					if(TomUtils.isActive(m_fingerAnimator)) {
						m_fingerAnimator.Play("UpAndDown");
					}
				});
		}

		// Always hide glow here.
		if(m_glowCanvas) {
			// The glow stays hidden until refresh starts its pulse.
			m_glowCanvas.alpha = 0.0f;
		}
	}
	
	//-------------------------------------------------------------------------------------------//
	// Sets.                                                                                     //
	//-------------------------------------------------------------------------------------------//
	public virtual void setDailyChallenge(DailyChallengeState p_challenge) {
		m_challenge = p_challenge;
		refresh();
	}
	
	public virtual void refresh() {	
		// Set labels.
		if(m_challengeDescription) {
			m_challengeDescription.text = m_challenge.getDescription();
		}
		
		if(m_targetCounter) {
			// For example, count 3 and maxCount 10 show "3/10".
			m_targetCounter.text = string.Format("{0}/{1}", m_challenge.count, m_challenge.maxCount);
		}
		
		// Set soul prize info.
		if(m_soulPrizeAmount) {
			// "N0" adds group separators and no decimals, e.g. 12500 becomes "12,500" under an
			// English culture.
			m_soulPrizeAmount.text = m_challenge.GetSoulReward().ToString("N0");
		}
		
		// Set ectoplasm prize info.
		if(m_ectoplasmAmount) {
			m_ectoplasmAmount.text = m_challenge.GetEctoplasmReward().ToString("N0");
		}
		
		// Fade glow.
		if(m_glowCanvas) {
			if(m_glowTween != null && m_glowTween.IsActive()) {
				// Kill(true) completes the old pulse before removing it; alpha is reset to 0 right
				// after anyway.
				m_glowTween.Kill(true);
			}
			
			m_glowCanvas.alpha = 0;
			// Loops of -1 with Yoyo repeat 0→1→0 every second until the next refresh kills it.
			m_glowTween = m_glowCanvas.DOFade(1.0f, 0.5f).SetEase(Ease.Linear)
				.SetLoops(-1, LoopType.Yoyo);
		}
	}
	
	//-------------------------------------------------------------------------------------------//
	// Event handlers.                                                                           //
	//-------------------------------------------------------------------------------------------//
	private void OnReroll() {
		this.rerollAction();
	}
	
	private void OnClaim() {
		this.claimAction();
	}
}
