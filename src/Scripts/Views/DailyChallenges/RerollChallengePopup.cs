/*
 * Confirmation popup for rerolling one challenge or, when no view has been set, reloading all
 * daily challenges early. setChallengeToReroll, called before open, chooses the mode. open moves
 * that view into reroll mode, fades in the background and slides the panel up, attaching button
 * listeners only when the slide ends. refresh decides the cost label and whether the ad button is
 * shown, from the reroll count, the ads-removed flag and network reachability. A soul payment or a
 * completed rewarded ad leads to Reroll, which asks the daily challenge controller for a
 * replacement and animates it. close restores the view and deactivates the popup after sliding it
 * out.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

using UnityEngine.UI;

public class RerollChallengePopup : ViewComponent {

	public const string REROLL_CHALLENGE = "Reroll the selected challenge for a new one?";
	public const string REROLL_ALL = "Reload daily challenges early?";

	public TextMeshProUGUI m_title;
	public CanvasGroup m_backgroundCanvas;
	public TextMeshProUGUI m_soulCostLabel;
	public GameObject m_soulIcon;
	public RectTransform m_rerollPopup;
	public Button m_rerollButton;
	public Button m_rerollAdsButton;
	public Button m_rerollCancelButton;

	/// <summary>
	/// Reloaded after a reload-all purchase so the page shows the new challenges.
	/// </summary>
	public DailyChallengesPage m_dailyChallengePage;

	// Private
	protected DailyChallengeView m_dailyChallengeView;

	//----------------------------------------------------------------------------------------//
	// Public methods.
	//----------------------------------------------------------------------------------------//
	public void setChallengeToReroll(DailyChallengeView p_dailyChallengeView) {
		m_dailyChallengeView = p_dailyChallengeView;
	}

	public void open(bool p_rerollDailyChallenge = true) {
		// Setup sorting order.
		if(m_dailyChallengeView) {
			m_dailyChallengeView.setupReroll();
			m_title.text = REROLL_CHALLENGE;
		} else {
			m_title.text = REROLL_ALL;
		}

		// Setup common popup.
		gameObject.SetActive(true);
		m_backgroundCanvas.alpha = 0;
		m_backgroundCanvas.DOFade(1.0f, 0.25f);

		// Buttons.
		m_rerollButton.onClick.RemoveAllListeners();
		m_rerollAdsButton.onClick.RemoveAllListeners();
		m_rerollCancelButton.onClick.RemoveAllListeners();

		// Animate.
		m_rerollPopup.anchoredPosition = new Vector2(0, -m_rerollPopup.sizeDelta.y);
		m_rerollPopup.DOAnchorPos(Vector2.zero, 0.25f).OnComplete(()=>{
			m_rerollButton.onClick.AddListener(OnRerollButton);
			m_rerollAdsButton.onClick.AddListener(OnRerollAdsButton);
			m_rerollCancelButton.onClick.AddListener(OnCancelRerollButton);
		});

		// Setup.
		refresh();
	}

	public void close() {
		// The view's refresh restores its normal container and default sorting order.
		if(m_dailyChallengeView)
		    m_dailyChallengeView.refresh();

		// Buttons.
		m_rerollButton.onClick.RemoveListener(OnRerollButton);
		m_rerollAdsButton.onClick.RemoveListener(OnRerollAdsButton);
		m_rerollCancelButton.onClick.RemoveListener(OnCancelRerollButton);

		m_backgroundCanvas.DOFade(0, 0.25f);
		// The panel slides back to the same off-screen offset that open started from.
		m_rerollPopup.DOAnchorPos(new Vector2(0, -m_rerollPopup.sizeDelta.y), 0.25f)
		.OnComplete(()=> {
			if(m_dailyChallengeView)
			    m_dailyChallengeView.canvas.sortingOrder = DailyChallengeView.SORTING_ORDER_DEFAULT;

			// Unity's overloaded bool check guards against the object being destroyed during the
			// 0.25 s slide.
			if(this.gameObject)
				this.gameObject.SetActive(false);
		});
	}

	//----------------------------------------------------------------------------------------//
	// Private methods.
	//----------------------------------------------------------------------------------------//
	private void refresh() {
		if(m_dailyChallengeView) {

			// Free rerolls: 3 with ads removed, otherwise 1. Without ads removed, rerollTimes 1
			// already reaches the paid branch.
			int totalFreeRerolls = (m_dataController.playerData.adsRemoved) ? 3 : 1;

			// Show reroll cost once the free rerolls are used.
			if(m_dailyChallengeView.challenge.rerollTimes >= totalFreeRerolls) {
				m_soulIcon.gameObject.SetActive(true);
				m_soulCostLabel.text = m_dailyChallengeView.challenge.getRerollCost().ToString("N0");

				// The ad alternative is offered only for a paid reroll when ads are still enabled.
				TomUtils.SetActive(m_rerollAdsButton, !m_dataController.playerData.adsRemoved);

			} else {
				m_soulIcon.gameObject.SetActive(false);
				m_soulCostLabel.text = "FREE";

				TomUtils.SetActive(m_rerollAdsButton, false);
			}

		} else {
			// Show generic cost.
			m_soulIcon.gameObject.SetActive(true);
			// Reload-all uses a fixed 2500-soul price, the same amount OnRerollButton checks and
			// charges.
			m_soulCostLabel.text = 2500.ToString("N0");

			TomUtils.SetActive(m_rerollAdsButton, false);
		}

		//Disable if the player dosn't have internet
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			TomUtils.SetActive(m_rerollAdsButton, false);
		}
	}

	//----------------------------------------------------------------------------------------//
	// Event handlers.
	//----------------------------------------------------------------------------------------//
	private void OnRerollAdsButton() {
		AdsController ads = m_adsController;
		// Both result handlers unsubscribe both events, so each ad attempt reacts to exactly one
		// outcome.
		ads.RewardedAdCompleted += OnRewardedAdComplete;
		ads.RewardedAdSkipped += OnRewardedAdSkipped;
		ads.ShowRewardedAd();
	}

	private void OnRewardedAdComplete(EasyMobile.RewardedAdNetwork p_network, EasyMobile.AdPlacement p_location) {
		m_adsController.RewardedAdCompleted -= OnRewardedAdComplete;
		m_adsController.RewardedAdSkipped -= OnRewardedAdSkipped;

		Reroll();
	}

	private void OnRewardedAdSkipped(EasyMobile.RewardedAdNetwork p_network, EasyMobile.AdPlacement p_location) {
		m_adsController.RewardedAdCompleted -= OnRewardedAdComplete;
		m_adsController.RewardedAdSkipped -= OnRewardedAdSkipped;

		GenericPopupChoice popup = m_viewController.open<GenericPopupChoice>(ViewDefinition.GENERIC_POPUP_CHOICE);
		popup.setPopupInfo("UH-OH", "SOMETHING WENT WRONG WITH YOUR PURCHASE, PLEASE TRY AGAIN.", true);
	}

	private void OnRerollButton() {
		if(m_dailyChallengeView) {
			// Determine cost.
			PlayerData p = m_dataController.playerData;

			int totalFreeRerolls = (m_dataController.playerData.adsRemoved) ? 3 : 1;

			// Uses the same free-reroll threshold as refresh, so the label and the charge agree.
			if(m_dailyChallengeView.challenge.rerollTimes < totalFreeRerolls) {
				Reroll();
			} else {
				// With too few souls nothing happens and the popup stays open.
				if(p.souls >= m_dailyChallengeView.challenge.getRerollCost()) {
					int soulReward = m_dailyChallengeView.challenge.getRerollCost();
					m_economyController.purchaseUsingSouls(soulReward, "reroll_challenge", "reroll_challenge");
					Reroll();
				}
			}
		} else {
			PlayerData p = m_dataController.playerData;
			if(p.souls >= 2500) {
				AudioController.Play("GetItem");
				m_economyController.purchaseUsingSouls(2500, "reload_all_challenges", "reload_daily_challenges");
				// Reload-all order: charge, reload the data, rebuild the page, then close.
				m_dailyChallengeController.reloadDailyChallenges();
				m_dailyChallengePage.Reload(false);
				close();
			}
		}
	}
	
	private void Reroll(){
		// Disabled for the duration of the reroll animation; re-enabled after the same 1.6 s the
		// view's animation takes.
		m_rerollButton.interactable = false;
		m_rerollAdsButton.interactable = false;

		// Lookup next challenge and play animation.
		PlayerData p = m_dataController.playerData;
		// The index is read before the reroll and then used to fetch whatever state sits in that
		// slot afterwards.
		int challengeIndex = p.dailyChallengeData.currentChallenges.IndexOf(m_dailyChallengeView.challenge);

		m_dailyChallengeController.rerollSelectedChallenge(m_dailyChallengeView.challenge);
		m_dailyChallengeView.animateReroll(p.dailyChallengeData.currentChallenges[challengeIndex]);

		// animateReroll has already swapped the view's challenge, so the cost and ad button
		// reflect the new state.
		refresh();
		
		DOVirtual.DelayedCall(1.6f, () => {
			// Null checks cover the popup being destroyed during the 1.6 s delay.
			if(m_rerollButton) {
				m_rerollButton.interactable = true;
			}

			if(m_rerollAdsButton) {
				m_rerollAdsButton.interactable = true;
			}
		});
	}

	private void OnCancelRerollButton() {
		close();
	}
}
