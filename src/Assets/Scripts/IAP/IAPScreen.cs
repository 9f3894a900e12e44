/*
 * Runs the in-app purchase shop screen. open assigns product names to the item widgets, hooks
 * purchase, info, navigation and exit callbacks, chooses between the sale and regular ad-free
 * variants from launch-sale availability, shows the saved store page and animates everything in
 * with DOTween. update counts down two one-shot timers so the butler types a welcome line and
 * later one idle line; any explicit speech from an info button or a purchase result cancels both.
 * Purchases raise a blocking overlay on start and fade it out on success or failure. close removes
 * what open added and starts a coroutine that animates out before calling base.close, so each
 * close must follow an open.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using EasyMobile;

public class IAPScreen : CnCView
{
	/// <summary>
	/// Only one entry for now; update picks a random index, so adding lines here adds variety with
	/// no other change.
	/// </summary>
	readonly public List<string> welcomeMessages = new List<string>
	{
		"Welcome to the \n<anim=jitterY>SOUL SHOP,</anim>\n<color=#943D8CFF><anim=side-to-side>Miss Molli.</anim></color>"
	};

	readonly public List<string> idleMessages = new List<string>
	{
		"Use <color=#8DCBE7FF><anim=jitterY>SOULS</anim></color> to purchase better <color=#943D8CFF><anim=side-to-side>FLASHLIGHTS.</anim></color>"
	};

	readonly public List<string> goodbyeMessages = new List<string>
	{
		"Have a <color=#943D8CFF>delectable</color> evening."
	};

	/// <summary>
	/// OnPurchaseComplete reads these by fixed index (0 for Remove Ads through 5 for Large Soul
	/// Bag), so the order must match its switch cases.
	/// </summary>
	readonly public List<string> purchaseSuccessMessages = new List<string>
	{
		"Well done Miss Molli, <color=#943D8CFF><anim=side-to-side>ADS HAVE BEEN REMOVED</anim></color>",
		"Excellent, souls will now be doubled at the end of each run.",
		string.Format("Very well, as per your request,\n<color=#943D8CFF><anim=side-to-side>{0} SOULS</anim></color>", 50000),
		string.Format("Very well, as per your request,\n<color=#943D8CFF><anim=side-to-side>{0} SOULS</anim></color>", 100000),
		string.Format("Very well, as per your request,\n<color=#943D8CFF><anim=side-to-side>{0} SOULS</anim></color>", 250000),
		string.Format("Very well, as per your request,\n<color=#943D8CFF><anim=side-to-side>{0} SOULS</anim></color>", 700000)
	};

	readonly public List<string> purchaseFailureMessages = new List<string>
	{
		"Something went terribly wrong, <color=#943D8CFF><anim=side-to-side>PLEASE TRY YOUR PURCHASE AGAIN.</anim></color>",
	};

	/// <summary>
	/// Starting with an empty lambda lets OnExitButton invoke the event even when nothing has
	/// subscribed.
	/// </summary>
	public event Action exitButtonAction = () => { };

	[Space]
	[Header("Transition")]
	public UIBackground m_background;
	public RectTransform m_ghostCircle;
	public RectTransform m_butler;
	public RectTransform m_butlerShadow;
	public RectTransform m_dialogueObject;
	public RectTransform m_dialogueBox;
	public CanvasGroup m_fadeCanvas;
	public CanvasGroup m_purchaseOverlay;
	public TextMeshProUGUI m_connectingLabel;
	public RectTransform m_header;

	[Space]
	[Header("Dialogue")]
	public TextAnimation m_butlerDialogue;
	/// <summary>
	/// The welcome and idle flags and timers form a two-step sequence in update: the idle timer
	/// only runs once the welcome flag is set.
	/// </summary>
	bool m_welcomeMessageFinished;
	public float m_welcomeMessageDelay = 2.0f;
	float m_welcomeMessageTimer;
	bool m_idleMessageFinished;
	public float m_idleMessageDelay = 20.0f;
	float m_idleMessageTimer;

	[Header("Store Pages")]
	public Button m_rightNavigationButton;
	public Button m_leftNavigationButton;
	public List<RectTransform> m_storePages;
	/// <summary>
	/// Store page currently shown; set by applyCart and read by both transitions, so it must be
	/// assigned before transitionIn runs.
	/// </summary>
	RectTransform m_currentCart;

	[Header("Ads Pack Prompts")]
	public GameObject m_adsSalePackPromptButton;
	public GameObject m_adsPackPromptButton;
	public GameObject m_removeAdsObject;
	public Button m_adsSalePackButton;
	public Button m_adsPackButton;

	[Header("IAP Info Buttons")]
	public List<IAPInfoButton> m_infoButtons;

	[Header("IAP Buttons")]
	public IAPItem m_ghostKeyItem;
	public IAPItem m_removeAdsItem;
	public IAPItem m_adsSalePackItem;
	public IAPItem m_adsPackItem;
	public IAPItem m_soulsDoublerItem;
	public IAPItem m_tinySoulBagItem;
	public IAPItem m_smallSoulBagItem;
	public IAPItem m_mediumSoulBagItem;
	public IAPItem m_largeSoulBagItem;

	[Header("Misc")]
	public Button m_exitButton;
	public Button m_currencyExchange;
	/// <summary>
	/// Built in open and walked again in close to detach the same handlers, so close depends on
	/// open having run first.
	/// </summary>
	protected List< IAPItem > m_items;

	public override void open()
	{
		if (m_iPhoneX)
		{
			// Moves the header and every store page to fixed offsets on iPhone X layouts,
			// overriding their editor positions.
			m_header.anchoredPosition = new Vector2(0, -14);

			for (int i = 0; i < m_storePages.Count; i++)
				m_storePages[i].anchoredPosition = new Vector2(m_storePages[i].anchoredPosition.x, 40);
		}

		m_currencyExchange.onClick.AddListener(OnCurrencyExchangeButton);

		// Set up the butler's speech
		m_welcomeMessageFinished = false;
		m_welcomeMessageTimer = m_welcomeMessageDelay;
		m_idleMessageFinished = false;
		m_idleMessageTimer = m_idleMessageDelay;
		m_butlerDialogue.SetText(string.Empty, true);

		// Hide the overlay
		m_purchaseOverlay.alpha = 0.0f;
		m_purchaseOverlay.blocksRaycasts = false;
		m_purchaseOverlay.interactable = false;

		// Setting up IAP items product IDs
		m_ghostKeyItem.setItemId("Ghost Key");
		m_removeAdsItem.setItemId("Remove Ads");
		m_soulsDoublerItem.setItemId("Soul Doubler");
		m_tinySoulBagItem.setItemId("Teeny Soul Bag");
		m_smallSoulBagItem.setItemId("Small Soul Bag");
		m_mediumSoulBagItem.setItemId("Medium Soul Bag");
		m_largeSoulBagItem.setItemId("Large Soul Bag");
		m_adsSalePackItem.setItemId("Launch Sale - Ads Free Pack");
		m_adsPackItem.setItemId("Ads Free Pack");

		//Add Onclick listenrs to all Product buttons in prompts
		m_adsSalePackButton.onClick.AddListener(OnAdsPackClicked);
		m_adsPackButton.onClick.AddListener(OnAdsPackClicked);

		// Setting up purchased and failed callbacks on each item
		m_items = new List<IAPItem> 
		{
			m_ghostKeyItem,
			m_removeAdsItem,
			m_soulsDoublerItem,
			m_tinySoulBagItem,
			m_smallSoulBagItem,
			m_mediumSoulBagItem,
			m_largeSoulBagItem
		};

		for (int i = 0; i < m_items.Count; i++)
		{
			m_items[i].purchaseStartedHandler += OnPurchaseStarted;
			m_items[i].purchaseCompleteHandler += OnPurchaseComplete;
			m_items[i].purchaseFailureHandler += OnPurchaseFailure;
		}

		// Setting up info button events
		for (int i = 0; i < m_infoButtons.Count; i++)
		{
			m_infoButtons[i].initialize();
			m_infoButtons[i].Pressed += OnIapInfoButtonPressed;
		}

		// Adding button event listeners
		m_exitButton.onClick.AddListener(OnExitButton);
		m_rightNavigationButton.onClick.AddListener(OnRightNav);
		m_leftNavigationButton.onClick.AddListener(OnLeftNav);

		// Turn off all the store pages if they're on in the editor
		for (int i = 0; i < m_storePages.Count; i++)
			TomUtils.SetActive(m_storePages[i], false);

		//Or if the launch sale pack is available, disable the non-sale remove ads item and display the sale version instead
		if (m_dataController.playerData.launchSaleData.available())
		{
			m_removeAdsObject.SetActive(false);
			m_adsPackPromptButton.SetActive(false);
			m_adsSalePackPromptButton.SetActive(true);
		}
		else
		{
			m_removeAdsObject.SetActive(true);
			m_adsPackPromptButton.SetActive(true);
			m_adsSalePackPromptButton.SetActive(false);
		}
		// Must run before transitionIn, which reads m_currentCart's position and size.
		applyCart(false);
		transitionIn();
	}

	void OnCurrencyExchangeButton()
	{
		m_viewController.open<CurrencyConversionSelectionPopup>(ViewDefinition.CURRENCY_CONVERSION_SELECT_POPUP);
	}

	public override void close()
	{
		for (int i = 0; i < m_items.Count; i++)
		{
			m_items[i].purchaseStartedHandler -= OnPurchaseStarted;
			m_items[i].purchaseCompleteHandler -= OnPurchaseComplete;
			m_items[i].purchaseFailureHandler -= OnPurchaseFailure;
		}

		for (int i = 0; i < m_infoButtons.Count; i++)
			m_infoButtons[i].Pressed -= OnIapInfoButtonPressed;

		m_adsSalePackButton.onClick.RemoveListener(OnAdsPackClicked);
		m_adsPackButton.onClick.RemoveListener(OnAdsPackClicked);
		m_exitButton.onClick.RemoveListener(OnExitButton);
		m_rightNavigationButton.onClick.RemoveListener(OnRightNav);
		m_leftNavigationButton.onClick.RemoveListener(OnLeftNav);

		m_currencyExchange.onClick.RemoveListener(OnCurrencyExchangeButton);

		// base.close is deferred to the end of this coroutine so the exit animation can play
		// first.
		StartCoroutine(transitionOut());
    }

	/// <summary>
	/// Shows the page at the saved currentCart index. Without animation it only swaps which page is
	/// active; with animation it slides the old page out and the new one in. Either way it then
	/// hides each navigation arrow at its end of the range, which keeps OnLeftNav and OnRightNav
	/// from taking the index out of bounds.
	/// </summary>
	public void applyCart(bool p_animate)
	{

		if (p_animate == false)
		{
			if (m_currentCart != null)
				TomUtils.SetActive(m_currentCart, false);
			m_currentCart = m_storePages[m_dataController.playerData.iapStoreScreenData.currentCart];
			TomUtils.SetActive(m_currentCart, true);
		}
		else
		{
			// The direction depends only on whether the new index is 1. Going from 0 to 1 gives
			// -1, so the old page exits to the left and the new page enters from the right; going
			// from 1 to 0 reverses this.
			float modifier = m_dataController.playerData.iapStoreScreenData.currentCart == 1 ? -1 : 1;

			// The outgoing page's resting x is reused as the incoming page's target, so all pages
			// are expected to share one resting x.
			float originalPosition = m_currentCart.anchoredPosition.x;
			// The offset is half of targetScreenSize.y plus half the page width. For example, with
			// y = 1920 and a width of 600: 960 + 300 = 1260, multiplied by the modifier.
			float targetScreenPosition = (m_viewController.targetScreenSize.y / 2 + m_currentCart.sizeDelta.x / 2) * modifier;

			RectTransform previousCart = m_currentCart;
			// The lambda captures the local previousCart because m_currentCart is reassigned
			// before the tween finishes.
			previousCart.DOAnchorPosX(targetScreenPosition, 0.5f).SetEase(Ease.InBack).OnComplete(() => { TomUtils.SetActive(previousCart, false); });

			targetScreenPosition = -targetScreenPosition;

			m_currentCart = m_storePages[m_dataController.playerData.iapStoreScreenData.currentCart];
			m_currentCart.anchoredPosition = new Vector2(targetScreenPosition, m_currentCart.anchoredPosition.y);
			TomUtils.SetActive(m_currentCart, true);

			// The 0.5 s delay equals the outgoing slide's length, so the new page starts moving
			// only after the old one is off screen.
			m_currentCart.DOAnchorPosX(originalPosition, 0.5f).SetDelay(0.5f).SetEase(Ease.OutBack);
		}

		// Check for navigation button visibility
		if (m_dataController.playerData.iapStoreScreenData.currentCart <= 0)
			m_leftNavigationButton.gameObject.SetActive(false);
		else
			m_leftNavigationButton.gameObject.SetActive(true);

		// The right arrow is hidden on the last page, so currentCart never goes past
		// m_storePages.Count - 1.
		if (m_dataController.playerData.iapStoreScreenData.currentCart >= m_storePages.Count - 1)
			m_rightNavigationButton.gameObject.SetActive(false);
		else
			m_rightNavigationButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Each element stores its laid-out value, is moved to an off-screen or collapsed start, then
	/// tweens back. The staggered delays bring in the circle, butler, shadow, cart and speech box
	/// one after another.
	/// </summary>
	void transitionIn()
	{
		// get screen size
		Vector2 screenSize = m_viewController.targetScreenSize;

		// set up background
		m_background.fade(0.0f, 1.0f, 1.0f);

		// set up circle
		Vector2 originalGhostCircleSize = m_ghostCircle.sizeDelta;
		m_ghostCircle.sizeDelta = Vector2.zero;
		m_ghostCircle.DOSizeDelta(originalGhostCircleSize, 1.0f).SetDelay(0.2f).SetEase(Ease.OutBack);

		// set up butler
		Vector2 originalButlerPosition = m_butler.anchoredPosition;
		m_butler.anchoredPosition = new Vector2(originalButlerPosition.x, -screenSize.y - m_butler.sizeDelta.y);
		// After arriving, the butler bobs 5 units up and down over 2 s forever (loops of -1 with
		// yoyo); transitionOut kills this loop.
		m_butler.DOAnchorPos(originalButlerPosition, 1.0f).SetEase(Ease.OutBack).OnComplete(() =>
			m_butler.DOAnchorPosY(m_butler.anchoredPosition.y + 5.0f, 2.0f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo));

		// set up shadow position
		Vector2 originalShadowPosition = m_butlerShadow.anchoredPosition;
		m_butlerShadow.anchoredPosition = new Vector2(originalShadowPosition.x, -screenSize.y - m_butlerShadow.sizeDelta.y);
		m_butlerShadow.DOAnchorPos(originalShadowPosition, 1.0f).SetDelay(0.1f).SetEase(Ease.OutBack).OnComplete(() =>
			m_butlerShadow.DOAnchorPosY(m_butlerShadow.anchoredPosition.y + 5.0f, 2.0f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo));

		// set up cart position
		Vector2 originalCartPos = m_currentCart.anchoredPosition;
		m_currentCart.anchoredPosition = new Vector2(screenSize.x + m_currentCart.sizeDelta.x, originalCartPos.y);
		m_currentCart.DOAnchorPos(originalCartPos, 1.0f).SetDelay(0.15f).SetEase(Ease.OutBack);

		// set up the butler speech
		Vector2 originalTextBoxSize = m_dialogueBox.sizeDelta;
		// Collapsed speech-box size; transitionOut shrinks the box back to the same 28 by 27.
		m_dialogueBox.sizeDelta = new Vector2(28, 27);
		m_dialogueBox.DOSizeDelta(originalTextBoxSize, 0.5f).SetDelay(1.25f).SetEase(Ease.OutBack);

		Vector2 originalDialogueObjPos = m_dialogueObject.anchoredPosition;
		m_dialogueObject.anchoredPosition = new Vector2(originalDialogueObjPos.x, originalDialogueObjPos.y - 6.0f);
		m_dialogueObject.DOAnchorPos(originalDialogueObjPos, 0.25f).OnStart(() => m_dialogueObject.gameObject.SetActive(true))
			.SetDelay(1.0f).SetEase(Ease.OutBack);
		// Hidden at once; the OnStart callback reactivates it only when the delayed slide actually
		// begins, 1 s later.
		m_dialogueObject.gameObject.SetActive(false);
	}

	/// <summary>
	/// Kills every tween on these targets first so the looping bob and any unfinished intro tweens
	/// do not fight the exit tweens.
	/// </summary>
	public IEnumerator transitionOut()
	{
		// Kill all current DOTween
		DOTween.Kill(m_butler);
		DOTween.Kill(m_butlerShadow);
		DOTween.Kill(m_ghostCircle);
		DOTween.Kill(m_background);
		DOTween.Kill(m_currentCart);
		DOTween.Kill(m_dialogueBox);
		DOTween.Kill(m_dialogueObject);

		// Get screen size
		Vector2 screenSize = m_viewController.targetScreenSize;

		// Stop Butler Speech
		m_welcomeMessageFinished = true;
		m_idleMessageFinished = true;
		m_butlerDialogue.SetText(string.Empty, true);

		// Shrink the speech box then hide the butler speech
		Vector2 dialogueBoxTargetSize = new Vector2(28, 27);
		m_dialogueBox.DOSizeDelta(dialogueBoxTargetSize, 0.5f).SetDelay(0.4f).SetEase(Ease.InBack);
		Vector2 dialogueObjectTargetPosition = new Vector2(m_dialogueObject.anchoredPosition.x, m_dialogueObject.anchoredPosition.y - 6.0f);
		m_dialogueObject.DOAnchorPos(dialogueObjectTargetPosition, 0.5f).OnComplete(() => m_dialogueObject.gameObject.SetActive(false))
			.SetDelay(0.5f).SetEase(Ease.InOutBack);

		// Remove the circle from the butler
		Vector2 ghostCircleTargetSize = Vector2.zero;
		m_ghostCircle.DOSizeDelta(ghostCircleTargetSize, 1.0f).SetDelay(0.2f).SetEase(Ease.InBack);

		// Slide the butler off screen
		Vector2 butlerTargetPosition = new Vector2(m_butler.anchoredPosition.x, -screenSize.y - m_butler.sizeDelta.y);

		m_butler.DOAnchorPos(butlerTargetPosition, 1.0f).SetEase(Ease.InBack);
		Vector2 butlerShadowTargetPosition = new Vector2(m_butlerShadow.anchoredPosition.x, -screenSize.y - m_butlerShadow.sizeDelta.y);
		m_butlerShadow.DOAnchorPos(butlerShadowTargetPosition, 1.0f).SetDelay(0.1f).SetEase(Ease.InBack);

		// Slide the shop off screen
		Vector2 cartTargetPosition = new Vector2(-screenSize.x - m_currentCart.sizeDelta.x, m_currentCart.anchoredPosition.y);
		m_currentCart.DOAnchorPos(cartTargetPosition, 1.0f).SetDelay(0.15f).SetEase(Ease.InBack);

		// Timeline: the canvas and background fade starts 0.5 s in and base.close runs at 1.0 s,
		// while the slide tweens started above keep running.
		yield return new WaitForSeconds(0.5f);
		m_fadeCanvas.DOFade(0.0f, 0.5f);

		m_background.fade(1.0f, 0.0f, 0.5f);

		yield return new WaitForSeconds(0.5f);
		base.close();
    }

	/// <summary>
	/// The welcome and idle lines each fire at most once per open; the back button calls the same
	/// exit path as the on-screen button.
	/// </summary>
	public override void update( float p_delta )
	{
		if (m_welcomeMessageFinished == false)
		{
			m_welcomeMessageTimer -= p_delta;

			if (m_welcomeMessageTimer <= 0.0f)
			{
				m_welcomeMessageFinished = true;
				// Random.Range with int arguments excludes the maximum, so any index from 0 to
				// Count - 1 can be picked.
				m_butlerDialogue.TypeText(welcomeMessages[UnityEngine.Random.Range(0, welcomeMessages.Count)]);
			}
		}
		else if (m_idleMessageFinished == false)
		{
			m_idleMessageTimer -= p_delta;

			if (m_idleMessageTimer <= 0.0f)
			{
				m_idleMessageFinished = true;
				m_butlerDialogue.TypeText(idleMessages[UnityEngine.Random.Range(0, idleMessages.Count)]);
			}
		}

		if (backButtonPressed)
			OnExitButton();
	}

	/// <summary>
	/// Marks both timed messages as done so a pending welcome or idle line cannot overwrite this
	/// text later.
	/// </summary>
	public void setButlerSpeech(string p_text)
	{
		m_welcomeMessageFinished = true;
		m_idleMessageFinished = true;
		m_butlerDialogue.TypeText(p_text);
	}

	void OnIapInfoButtonPressed(string p_iapId)
	{
		// Looks the product up by the name the info button passes; if none is found, the error is
		// logged and the current speech stays.
		IAPProduct product = InAppPurchasing.GetIAPProductByName(p_iapId);
		if (product == null)
		{
			DebugConsole.LogErrorFormat("Can't find product with id = {0}", p_iapId);
			return;
		}

		setButlerSpeech(product.Description);
	}

	void OnAdsPackClicked()
	{
		SalePromotion salePromotionPopup = m_viewController.open<SalePromotion>(ViewDefinition.SALE_PROMOTION);
		// A new subscription is added each time the popup is opened from here.
		salePromotionPopup.closeAction += OnClosePromotionPopup;
	}

	/// <summary>
	/// Runs when the promotion popup closes and re-checks launch-sale availability to show the
	/// matching ad-free variant. The Unity truthiness checks skip references that are unassigned or
	/// destroyed.
	/// </summary>
	void OnClosePromotionPopup()
	{
		//Or if the launch sale pack is available, disable the non-sale remove ads item and display the sale version instead
		if (m_dataController.playerData.launchSaleData.available())
		{
			if (m_removeAdsObject)
			{
				m_removeAdsObject.SetActive(false);
			}

			if (m_adsPackPromptButton)
			{
				m_adsPackPromptButton.SetActive(false);
			}

			if (m_adsSalePackPromptButton)
			{
				m_adsSalePackPromptButton.SetActive(true);
			}
		}
		else
		{
			if (m_removeAdsObject)
			{
				m_removeAdsObject.SetActive(true);
			}

			if (m_adsPackPromptButton)
			{
				m_adsPackPromptButton.SetActive(true);
			}
			if (m_adsSalePackPromptButton)
			{
				m_adsSalePackPromptButton.SetActive(false);
			}
		}

		// Setting up IAP items product IDs
		if (m_adsSalePackItem)
		{
			m_adsSalePackItem.setItemId("Launch Sale - Ads Free Pack");
		}
		if (m_adsPackItem)
		{
			m_adsPackItem.setItemId("Ads Free Pack");
		}

		//Add Onclick listenrs to all Product buttons in prompts
		if (m_adsSalePackButton)
		{
			m_adsSalePackButton.onClick.AddListener(OnAdsPackClicked);
		}
		if (m_adsPackButton)
		{
			m_adsPackButton.onClick.AddListener(OnAdsPackClicked);
		}
	}

	public void showOverlay()
	{
		// Input is blocked at once, before the fade-in finishes, so nothing in the shop can be
		// tapped while a purchase is in progress.
		m_purchaseOverlay.blocksRaycasts = true;
		m_purchaseOverlay.interactable = true;
		m_purchaseOverlay.DOFade(1, 0.5f);
	}

	public void hideOverlay()
	{
		// Input stays blocked until the fade-out completes, and only then is the overlay made
		// click-through again.
		m_purchaseOverlay.DOFade(0, 0.5f).OnComplete(() =>
		{
			m_purchaseOverlay.blocksRaycasts = false;
			m_purchaseOverlay.interactable = false;
		});
	}

	void OnExitButton()
	{
		exitButtonAction();
	}

	void OnRightNav()
	{
		// Changes the saved page index; applyCart reads the new value and then updates the arrow
		// visibility.
		m_dataController.playerData.iapStoreScreenData.currentCart++;
		applyCart(true);
	}

	void OnLeftNav()
	{
		m_dataController.playerData.iapStoreScreenData.currentCart--;
		applyCart(true);
	}

	void OnPurchaseStarted(string p_productId)
	{
		showOverlay();
	}

	void OnPurchaseComplete(IAPProduct p_product)
	{
		// Matches on the product's name. A product with no case here, such as the Ghost Key, gets
		// no speech, but the overlay is still hidden.
		switch (p_product.Name)
		{
			case "Remove Ads": setButlerSpeech(purchaseSuccessMessages[0]);
				break;
			case "Soul Doubler": setButlerSpeech(purchaseSuccessMessages[1]);
				break;
			case "Teeny Soul Bag": setButlerSpeech(purchaseSuccessMessages[2]);
				break;
			case "Small Soul Bag": setButlerSpeech(purchaseSuccessMessages[3]);
				break;
			case "Medium Soul Bag": setButlerSpeech(purchaseSuccessMessages[4]);
				break;
			case "Large Soul Bag": setButlerSpeech(purchaseSuccessMessages[5]);
				break;
		}

		hideOverlay();
	}

	void OnPurchaseFailure(IAPProduct p_product)
	{
		// Picks a random failure line and also lifts the overlay so the player can try again.
		setButlerSpeech(purchaseFailureMessages[UnityEngine.Random.Range(0, purchaseFailureMessages.Count)]);
		hideOverlay();
	}
}
