/*
 * Runs the main menu's flashlight selection screen. open() shows at most one popup from a fixed
 * chain, clears old pages and starts waitToCreateTabs, which a frame later builds one
 * FlashlightPage per active flashlight and hands each page the screen's shared widgets. Update
 * polls the tab view for page changes, saves the selection, handles back and counts down the sale
 * sticker, but only after m_initialized is set at the end of page creation. Button handlers either
 * raise the public events for outside listeners (play modes, store, back, settings) or change
 * player data directly for purchases and upgrades. Button listeners are added once the pages exist
 * and removed in close().
 */
using GameDataEditor;
using System;

using System.Collections;

using System.Collections.Generic;

using System.Linq;


using UnityEngine;

using UnityEngine.SceneManagement;

using UnityEngine.UI;



using TMPro;

using DG.Tweening;

using MaterialUI;
using EasyMobile;

/// <summary>
/// All pages drive the one set of action widgets declared below, so those widgets show whatever the
/// page that last updated them set.
/// </summary>
public class FlashlightScreen : CnCView {
	#region Events
	/// <summary>
	/// Each event starts with an empty delegate, so the handlers can invoke it without a null check
	/// even when nothing has subscribed.
	/// </summary>
	public event Action playPressedAction         = delegate { };
	public event Action hardModePressedAction     = delegate { };
	public event Action bossRushAction             = delegate { };
	public event Action singleRoomAction           = delegate { };
	public event Action singleBossAction           = delegate { };
	public event Action storePressedAction        = delegate { };
	public event Action backPressedAction         = delegate { };
	public event Action sharePressedAction        = delegate { };
	public event Action settingsPressedAction     = delegate { };

	#endregion

	#region Inspector

	/// <summary>
	/// Holds the pages container and the current page index that Update polls every frame.
	/// </summary>
	[SerializeField]
	private TabView m_tabView;

	[SerializeField]
	protected FlashlightPageTabs m_flashlightTabs;
	/// <summary>
	/// Instantiated once per active flashlight in waitToCreateTabs.
	/// </summary>
	[SerializeField]
	protected RectTransform m_flashlightPagePrefab;

	[SerializeField]
	protected Button m_dailyChallengesButton;

	[SerializeField]
	protected Button m_settingsButton;

	[SerializeField]
	protected Button m_nextButton;

	[SerializeField]
	protected Button m_previousButton;

	[SerializeField]
	protected CharmMenu m_charmMenu;


	/// <summary>
	/// Moved only by the iPhone X layout branch in open().
	/// </summary>
	public RectTransform footer;


	public TutorialContainer m_tutorialContainer;

	/// <summary>
	/// The promo button's interactable flag also decides whether Update runs the sale countdown;
	/// showPromoSticker and hidePromoSticker set it.
	/// </summary>
	[Header("Sale Promo")]
	public Button m_promoButton;
	public RectTransform m_promoContainer;
	public TextMeshProUGUI m_promoTimeLeft;

	/// <summary>
	/// waitToCreateTabs copies these references into every page, so all pages share the same
	/// objects rather than owning their own.
	/// </summary>
	[Header("Flashlight Page Components")]
	public RectTransform         flashlightOptionMenu;
	public TextMeshProUGUI       m_flashlightCost;
	public TextMeshProUGUI       m_upgradePrice;
	public TextMeshProUGUI       m_flashlightInfoFlavorText;
	public TextMeshProUGUI       m_flashlightUpgradeHeader;
	public Toggle                m_infoToggle;
	public FlashlightInfoWindow  m_flashlightInfoWindow;

	public GameObject            m_lockedContainer;
	public Button				 m_flashlightPreviewExitButton;
	public Button                m_flashlightUpgradeActivateButton;
	public Button                m_flashlightUpgradeConfirmButton;
	public Button                m_flashlightPurchaseButton;
	public GameObject            m_maxedOutContainer;
	public GameObject            m_flashlightTvContainer;
	public FlashlightTv          m_flashlightTv;
	public GameObject            m_flashlightTvBackground;



	/// <summary>
	/// Shown by the upgrade preview; the info preview shows m_flashlightTvBackground instead, and
	/// each preview turns the other background off.
	/// </summary>
	public GameObject					m_upgradeFlashlightTvBackground;



	public FlashlightSign        m_flashlightSign;

	public EquipCharmSlotContainer m_charmContainer;



	public GameObject    m_lockedFlashlightConditionContainer;
	public TextMeshProUGUI    m_lockedFlashlightConditionLabel;

	public GameObject 			m_purchasePendingContainer;

	/// <summary>
	/// SetupGameModeButtons keeps at most one of these five visible, picked by currentGameMode: 0
	/// play, 1 hard mode, 2 boss rush, 3 single room, 4 single boss.
	/// </summary>
	public Button					m_playButton;
	public Button                    m_bossRushButton, m_singleRoomButton, m_singleBossButton, m_hardModeButton;
	/// <summary>
	/// These two switch between modes 0 and 1 and appear only for non-developer accounts after the
	/// PhantomKing bestiary entry has been defeated.
	/// </summary>
	public Button  m_normalModeToggleButton = null;
	public Button  m_hardModeToggleButton = null;

	/// <summary>
	/// The cycle buttons step currentGameMode through 0 to 4 and appear only for developer
	/// accounts.
	/// </summary>
	public Button m_cycleGameModeRight = null;
	public Button m_cycleGameModeLeft = null;
	/// <summary>
	/// Clicking this only plays the error feedback in OnErrorPlay.
	/// </summary>
	public Button m_buyButton = null;

	public DailyChallengeButton m_dailyChallengeButton;

	#endregion

	#region Fields

	private MainMenuHud m_mainMenuHud = null;

	/// <summary>
	/// False until waitToCreateTabs finishes; set false again when back leaves the screen, which
	/// stops Update from acting.
	/// </summary>
	private bool m_initialized = false;
    #endregion

    #region Properties
    /// <summary>
    /// Null until Update has handled the first page selection.
    /// </summary>
    public FlashlightPage currentFlashlight {
		get {
			return m_currentFlashlight;
		}
	}

	public MainMenuHud mainMenuHud {
		get {
			return m_mainMenuHud;
		}
	}

	/// <summary>
	/// Kept so TurnOnTvCamera can unsubscribe from the journal's Closed event.
	/// </summary>
	private Journal journal;
	/// <summary>
	/// Kept so TurnOnTvCamera can unsubscribe from the popup's closeAction.
	/// </summary>
	private CurrencyConversionPopup m_currencyConversionPopup;

	/// <summary>
	/// Last tab index Update handled; open() sets it to -1 so the first Update after setup always
	/// treats the page as changed.
	/// </summary>
	private int m_currentPage;
	private FlashlightPage m_currentFlashlight;
	#endregion

	/// <summary>
	/// Kept so a new punch can be ended before another starts on the play buttons.
	/// </summary>
	private Tweener m_switchModesButtonAnimation = null;

	#region Overrides
	/// <summary>
	/// Applies layout offsets, opens at most one popup from the chain, starts the HUD and widgets,
	/// then clears old pages and defers page creation to a coroutine.
	/// </summary>
	public override void open() {
		if (m_iPhoneX) {
			var r = (transform as RectTransform);
			r.offsetMax = new Vector2(r.offsetMax.x, -14);
			flashlightOptionMenu.SetBottom(57);
			footer.anchoredPosition = new Vector2(0, 10);
		}

		if (m_controller == null) {
			initialize(ApplicationController.Instance);
		}
		// The popup chain runs only after the charm tutorial; the order is what's-new popup, login
		// bonus, account sign-up, then sale promotion, and only the first that applies opens.
		if (m_dataController.playerData.tutorialData.tutorialCharmFinished) {
			if (m_dataController.playerData.whatsNewData.shownCCUpdate == false) {
				m_viewController.open<WhatsNewPopup>(ViewDefinition.WHATS_NEW_SCREEN);
				m_dataController.playerData.whatsNewData.shownCCUpdate = true;
			}
			else {
				var loginBonusController = m_controller.GetController<LoginBonusController>();
				loginBonusController.checkForLoginRewards();
				if (loginBonusController.showLoginRewards) {
					m_viewController.open<LoginBonusPopup>(ViewDefinition.LOGIN_BONUS_POPUP);
				}
				else if (!m_dataController.IsCloudSaveSetup() && !m_dataController.playerData.solvavanAccountData.promptedForSolvavanAccount && Application.internetReachability != NetworkReachability.NotReachable) {
					// The prompted flag is set before opening, so the account sign-up popup is
					// offered at most once, and only when cloud save isn't set up and the device
					// is online.
					m_dataController.playerData.solvavanAccountData.promptedForSolvavanAccount = true;
					m_viewController.open<SolvavanAccountSignUpPopup>(ViewDefinition.VALROVEL_ACCOUNT_SIGN_UP);
				}
				else if (Application.internetReachability != NetworkReachability.NotReachable) {
					LaunchSaleData data = m_dataController.playerData.launchSaleData;
					// timeLeft is an absolute deadline in ticks compared against
					// DateTime.Now.Ticks; once it has passed the sale is disabled for good.
					if (data.timeLeft - DateTime.Now.Ticks <= 0) {
						data.disabled = true;
					}
					// The full-screen promotion needs four or more completed runs and an
					// unpurchased, enabled sale; otherwise an enabled sale only shows the sticker,
					// and a disabled one hides its container.
					if (m_dataController.playerData.totalRunsCompleted >= 4 && !data.purchased && !data.disabled) {
						// disableCount throttles the popup: at 0 it opens and resets to 3, then
						// later opens count 3 to 2, 2 to 1, 1 to 0, and the next one opens it
						// again, so it appears on every fourth open.
						if (data.disableCount <= 0) {
							data.disableCount = 3;
							// Opens after one second; the sticker is hidden first and
							// OnClosePromotionPopup slides it back when the popup closes.
							DOVirtual.DelayedCall(1, () => {
								hidePromoSticker();
								SalePromotion view = m_viewController.open<SalePromotion>(ViewDefinition.SALE_PROMOTION);
								view.closeAction += OnClosePromotionPopup;
							});
						}
						else {
							--data.disableCount;
						}
					}
					else if (!data.disabled) {
						showPromoSticker();
					}
					else {
						m_promoContainer.gameObject.SetActive(false);
					}
				}
				
			}
		}

		// The store rating request is separate from the popup chain and uses the same four-run
		// threshold.
		if (m_dataController.playerData.totalRunsCompleted >= 4 && StoreReview.CanRequestRating()) {
			StoreReview.RequestRating();
		}

		m_dailyChallengeButton.Initialize();

		m_flashlightInfoWindow.Initialize();
		m_flashlightInfoWindow.Exit += refresh;

		// Forces Update to treat the restored page as a new selection once pages exist.
		m_currentPage = -1;
		// Bobs the sign 2 units up and back over one second, looping without end.
		m_flashlightSign.GetComponent<RectTransform>().DOAnchorPos(m_flashlightSign.GetComponent<RectTransform>().anchoredPosition + Vector2.up * 2, 1).SetLoops(-1, LoopType.Yoyo);

		m_flashlightTabs.init();

		m_charmMenu.Initialize();

		m_flashlightTv.Initialize();

		// Update calls refresh on this HUD each time the page changes.
		m_mainMenuHud = m_viewController.open<MainMenuHud>(ViewDefinition.MAIN_MENU_HUD);
		m_flashlightTvContainer.SetActive(false);

		// Destroy only takes effect at the end of the frame, so waitToCreateTabs waits for the
		// frame end before adding new pages.
		for (int i = m_tabView.pagesContainer.childCount - 1; i > -1; i--) {
			Destroy(m_tabView.pagesContainer.GetChild(i).gameObject);
		}
		StartCoroutine(waitToCreateTabs());
	}

	/// <summary>
	/// Builds pages and tabs in unlock-level order, restores the saved page, then adds listeners
	/// and sets m_initialized so Update can begin.
	/// </summary>
	private IEnumerator waitToCreateTabs() {
		yield return new WaitForEndOfFrame();
		List<GDEFlashlightData> flashlights = GDEDataManager.GetAllItems<GDEFlashlightData>();
		// Page indices follow this sorted, filtered order; the saved currentPage index refers to
		// it, so changing the sort or the active flags changes which flashlight a saved index
		// selects.
		flashlights = flashlights.OrderBy(x => PlayerUtils.getFlashlightUnlockLevel(x.Key)).ToList();

		for (int i = 0; i < flashlights.Count; i++) {
			if (flashlights[i].active) {
				RectTransform flashlightPage = Instantiate<RectTransform>(m_flashlightPagePrefab);

				flashlightPage.SetParent(m_tabView.pagesContainer, false);
				flashlightPage.anchoredPosition = Vector2.zero;
				flashlightPage.localPosition = Vector3.zero;

				FlashlightPage page = flashlightPage.GetComponent<FlashlightPage>();
				page.Initialize();

				// Every page gets references to the same screen widgets, so the screen owns them
				// and pages only toggle them.
				page.m_flashlightScreen = this;
				page.m_flashlightCost = m_flashlightCost;
				page.m_upgradeContainer = m_flashlightUpgradeActivateButton;
				page.m_upgradeConfirmContainer = m_flashlightUpgradeConfirmButton;
				page.m_purchaseContainer = m_flashlightPurchaseButton;
				page.m_lockedContainer = m_lockedContainer;
				page.m_maxedOutContainer = m_maxedOutContainer;
				page.m_flashlightTvContainer = m_flashlightTvContainer;
				page.m_flashlightTv = m_flashlightTv;
				page.m_upgradeFlashlightTvBackground = m_upgradeFlashlightTvBackground;
				page.m_flashlightSign = m_flashlightSign;
				page.m_charmContainer = m_charmContainer;
				page.m_lockedFlashlightConditionContainer = m_lockedFlashlightConditionContainer;
				page.m_lockedFlashlightConditionLabel = m_lockedFlashlightConditionLabel;
				page.m_purchasePendingContainer = m_purchasePendingContainer;
				page.m_playButton = m_playButton;
				page.m_hardModeButton = m_hardModeButton;
				page.m_bossRushButton = m_bossRushButton;
				page.m_singleRoomButton = m_singleRoomButton;
				page.m_singleBossButton = m_singleBossButton;
				page.m_cycleGameModeLeft = m_cycleGameModeLeft;
				page.m_cycleGameModeRight = m_cycleGameModeRight;
				page.m_buyButton = m_buyButton;

				page.setFlashlight(flashlights[i]);

				// Tabs are created in the same order as pages, so a tab index equals a page index;
				// Update relies on this when it calls selectTab with m_currentPage.
				m_flashlightTabs.createTab(flashlights[i].Key);
			}
		}


		yield return new WaitForEndOfFrame();

		m_tabView.resetTabs();
		m_tabView.SetPage(m_dataController.playerData.flashlightScreenData.currentPage, false);

		// Listeners go on only now, so the buttons do nothing before pages exist; setting
		// m_initialized right after lets Update start.
		addListeners();
		m_initialized = true;

		if (!m_dataController.playerData.tutorialData.tutorialCharmFinished) {
			m_tutorialContainer.Initialize();
			m_tutorialContainer.startTutorial();
		}

		// Developer accounts start with both cycle buttons hidden; SetupGameModeButtons shows them
		// according to the current mode when it runs.
		if (m_dataController.playerData.solvavanAccountData.developer) {
			m_cycleGameModeLeft.gameObject.SetActive(false);
			m_cycleGameModeRight.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Removes only the button listeners added in addListeners; the view's events keep their
	/// subscribers.
	/// </summary>
	public override void close() {
		removeListeners();
	}




	/// <summary>
	/// Each frame does three independent things: handles a changed page, handles the back button,
	/// and updates the sale countdown.
	/// </summary>
	private void Update() {
		if (!m_initialized) {
			return;
		}

		// On each page change the selected flashlight key and page index are written to player
		// data and saved at once.
		if (m_currentPage != m_tabView.currentPage) {
			m_currentPage = m_tabView.currentPage;

			TabPage t = m_tabView.pages[m_currentPage];
			FlashlightPage page = t.GetComponent<FlashlightPage>();

			page.OnTabSelected();

			m_flashlightTabs.selectTab(m_currentPage);

			m_currentFlashlight = page;

			m_dataController.playerData.currentFlashlight = m_currentFlashlight.getFlashlightKey();

			m_dataController.playerData.flashlightScreenData.currentPage = m_currentPage;

			m_dataController.Save();

			// A locked secret flashlight gets an invisible, non-interactable info toggle so its
			// details can't be opened.
			if (m_currentFlashlight.flashlightState.locked && m_currentFlashlight.flashlightState.IsSecretFlashlight()) {
				m_infoToggle.targetGraphic.color = Color.clear;
				m_infoToggle.interactable = false;
			}
			else {
				m_infoToggle.targetGraphic.color = Color.white;
				m_infoToggle.interactable = true;
			}

			m_mainMenuHud.refresh();
			refreshArrowButtons(m_currentPage);

			AudioController.Play("CycleFlashlights");
		}

		// Back is ignored during the charm tutorial and while settings or the journal is open; it
		// first closes an open charm menu, and only otherwise leaves the screen.
		if (backButtonPressed && m_dataController.playerData.tutorialData.tutorialCharmFinished && !m_viewController.getView<SettingsScreen>(ViewDefinition.SETTINGS) && !m_viewController.getView<Journal>(ViewDefinition.JOURNAL)) {
			if (m_charmMenu.m_equippedCharmContainer.charmMenuOpen) {
				m_charmMenu.m_equippedCharmContainer.m_equipToggle.isOn = false;
			}
			else {
				// Cleared before raising the event so Update stops handling pages and back presses
				// after leaving.
				m_initialized = false;
				OnBackPressed();
			}
		}

		// The countdown runs only while the sticker is interactable; going offline hides the promo
		// button.
		if (m_promoButton.interactable) {
			LaunchSaleData data = m_dataController.playerData.launchSaleData;

			if (m_promoButton.isActive() && Application.internetReachability == NetworkReachability.NotReachable) {
				m_promoButton.SetActive(false);
			}

			if (!data.purchased && !data.disabled) {
				// Remaining ticks become hours:minutes:seconds with total hours, e.g. 1 day 2 h 3
				// min 4 s shows as "26:03:04", so hours are not wrapped at 24.
				long time = data.timeLeft - DateTime.Now.Ticks;
				if (time > 0) {
					TimeSpan span = new TimeSpan(time);
					m_promoTimeLeft.text = string.Format("{0}:{1}:{2}", ((int)span.TotalHours).ToString("D2"), span.Minutes.ToString("D2"), span.Seconds.ToString("D2"));
				}
				else {
					// When the deadline passes the sale is disabled and any open promotion popup
					// is closed.
					data.disabled = true;
					m_viewController.close(ViewDefinition.SALE_PROMOTION);
				}
			}
			else if (m_promoButton.isActive()) {
				m_promoButton.SetActive(false);
			}
		}
	}
    #endregion

    #region Private methods
    #region Initialize
    /// <summary>
    /// Each AddListener here has a RemoveListener in removeListeners; UnityEvents accept
    /// duplicates, so running this twice without close() in between would fire each handler twice.
    /// </summary>
    private void addListeners() {
		m_playButton.onClick.AddListener(OnPlayPressed);
		m_hardModeButton.onClick.AddListener(OnHardModePressed);
		m_bossRushButton.onClick.AddListener(OnBossRushPressed);
		m_singleRoomButton.onClick.AddListener(OnSingleRoomPressed);
		m_singleBossButton.onClick.AddListener(OnSingleBossPressed);

		m_cycleGameModeRight.onClick.AddListener(OnCycleGameModeRight);
		m_cycleGameModeLeft.onClick.AddListener(OnCycleGameModeLeft);

		m_dailyChallengesButton.onClick.AddListener(OnDailyChallengesButton);

		m_settingsButton.onClick.AddListener(OnSettingsPressed);

		m_nextButton.onClick.AddListener(OnNextButton);
		m_previousButton.onClick.AddListener(OnPreviousButton);
		m_promoButton.onClick.AddListener(OnPromoSticker);

		m_infoToggle.onValueChanged.AddListener(OnFlashlightInfo);
		m_flashlightPreviewExitButton.onClick.AddListener(OnFlashlightPreviewExit);
		m_flashlightUpgradeActivateButton.onClick.AddListener(OnFlashlightUpgradeActivatePressed);
		m_flashlightUpgradeConfirmButton.onClick.AddListener(OnFlashlightUpgradeConfirmPressed);
		m_flashlightPurchaseButton.onClick.AddListener(OnPurchaseFlashlightPressed);

		m_hardModeToggleButton.onClick.AddListener(OnToggleHardMode);
		m_normalModeToggleButton.onClick.AddListener(OnToggleNormalMode);
		m_buyButton.onClick.AddListener(OnErrorPlay);

		m_flashlightUpgradeConfirmButton.GetComponent<UIButtonEvents>().buttonSoundKey = "UI-CurrencyPopUp";
	}

	private void removeListeners() {
		m_playButton.onClick.RemoveListener(OnPlayPressed);
		m_hardModeButton.onClick.RemoveListener(OnHardModePressed);
		m_bossRushButton.onClick.RemoveListener(OnBossRushPressed);
		m_singleRoomButton.onClick.RemoveListener(OnSingleRoomPressed);
		m_singleBossButton.onClick.RemoveListener(OnSingleBossPressed);

		m_cycleGameModeRight.onClick.RemoveListener(OnCycleGameModeRight);
		m_cycleGameModeLeft.onClick.RemoveListener(OnCycleGameModeLeft);

		m_dailyChallengesButton.onClick.RemoveListener(OnDailyChallengesButton);

		m_settingsButton.onClick.RemoveListener(OnSettingsPressed);

		m_nextButton.onClick.RemoveListener(OnNextButton);
		m_previousButton.onClick.RemoveListener(OnPreviousButton);
		m_promoButton.onClick.RemoveListener(OnPromoSticker);

		m_infoToggle.onValueChanged.RemoveListener(OnFlashlightInfo);
		m_flashlightPreviewExitButton.onClick.RemoveListener(OnFlashlightPreviewExit);
		m_flashlightUpgradeActivateButton.onClick.RemoveListener(OnFlashlightUpgradeActivatePressed);
		m_flashlightUpgradeConfirmButton.onClick.RemoveListener(OnFlashlightUpgradeConfirmPressed);
		m_flashlightPurchaseButton.onClick.RemoveListener(OnPurchaseFlashlightPressed);

		m_hardModeToggleButton.onClick.RemoveListener(OnToggleHardMode);
		m_normalModeToggleButton.onClick.RemoveListener(OnToggleNormalMode);
		m_buyButton.onClick.RemoveListener(OnErrorPlay);
	}

	/// <summary>
	/// Holds the current shake so a repeated tap ends it before starting a new one instead of
	/// running two shakes together.
	/// </summary>
	private Tweener errorShake;
	private void OnErrorPlay() {
		AudioController.Play("ui_error_3");
		TweenUtility.Kill(errorShake, true);
		// Shakes the buy button 3 units horizontally for half a second with vibrato 10 and no
		// randomness.
		errorShake = m_buyButton.getRect().DOShakePosition(0.5f, new Vector3(3, 0, 0), 10, 0);
	}
	#endregion

	/// <summary>
	/// The toggles set mode 1 or 0 directly rather than stepping it.
	/// </summary>
	private void OnToggleHardMode() {
		AudioController.Play("UI-SelectLockedItem");
		m_dataController.playerData.flashlightScreenData.currentGameMode = 1;
		SetupGameModeButtons(true);
	}
	private void OnToggleNormalMode() {
		AudioController.Play("UI-SelectLockedItem");
		m_dataController.playerData.flashlightScreenData.currentGameMode = 0;
		SetupGameModeButtons(true);
	}
	/// <summary>
	/// Not clamped here; SetupGameModeButtons hides the right button at mode 4 and the left at mode
	/// 0, so the buttons can't move past 0 to 4.
	/// </summary>
	private void OnCycleGameModeRight() {
		++m_dataController.playerData.flashlightScreenData.currentGameMode;
		SetupGameModeButtons(true);
	}

	private void OnCycleGameModeLeft() {
		--m_dataController.playerData.flashlightScreenData.currentGameMode;
		SetupGameModeButtons(true);
	}



	/// <summary>
	/// Normalises currentGameMode for the account type, hides all five play buttons, then shows the
	/// one for the mode and saves; with locked set it hides the mode toggles too and returns before
	/// showing a button or saving.
	/// </summary>
	public void SetupGameModeButtons(bool animate, bool locked = false) {

		if (m_dataController.playerData.solvavanAccountData.developer) {

			m_hardModeToggleButton.SetActive(false);
			m_normalModeToggleButton.SetActive(false);

			m_cycleGameModeRight.gameObject.SetActive(m_dataController.playerData.flashlightScreenData.currentGameMode < 4);
			m_cycleGameModeLeft.gameObject.SetActive(m_dataController.playerData.flashlightScreenData.currentGameMode > 0);
		}
		else {

			// Non-developers are limited to modes 0 and 1, so a higher value such as 3 left by
			// developer cycling resets to 0.
			if (m_dataController.playerData.flashlightScreenData.currentGameMode > 1) {
				m_dataController.playerData.flashlightScreenData.currentGameMode = 0;
			}
			// Hard mode unlocks after PhantomKing is defeated at least once; the hard toggle shows
			// in normal mode and the normal toggle in hard mode, otherwise mode is forced to 0.
			if (m_dataController.playerData.beastiaryData.GetBestiaryState(GDEItemKeys.Bestiary_PhantomKing).defeatedCount > 0) {
				m_hardModeToggleButton.SetActive(m_dataController.playerData.flashlightScreenData.currentGameMode == 0);
				m_normalModeToggleButton.SetActive(m_dataController.playerData.flashlightScreenData.currentGameMode == 1);
			}
			else {
				m_hardModeToggleButton.SetActive(false);
				m_normalModeToggleButton.SetActive(false);
				m_dataController.playerData.flashlightScreenData.currentGameMode = 0;
			}
			m_cycleGameModeRight.gameObject.SetActive(false);
			m_cycleGameModeLeft.gameObject.SetActive(false);
		}


		m_playButton.gameObject.SetActive(false);
		m_hardModeButton.gameObject.SetActive(false);
		m_bossRushButton.gameObject.SetActive(false);
		m_singleBossButton.gameObject.SetActive(false);
		m_singleRoomButton.gameObject.SetActive(false);

		if (locked == true) {
			m_hardModeToggleButton.SetActive(false);
			m_normalModeToggleButton.SetActive(false);
			return;
		}


		// Ends any running punch before a new one so scales from separate punches don't overlap.
		if (animate == true) {
			TweenUtility.Kill(m_switchModesButtonAnimation, true);
		}

		if (m_dataController.playerData.flashlightScreenData.currentGameMode == 0) {
			m_playButton.gameObject.SetActive(true);
			if (animate == true) {
				// Punches the x scale by 0.25 over half a second; modes 2 to 4 show their button
				// without a punch.
				m_switchModesButtonAnimation = m_playButton.getRect().DOPunchScale(Vector2.right * 0.25f, 0.5f, 10, 1);
			}
		}
		else if (m_dataController.playerData.flashlightScreenData.currentGameMode == 1) {
			m_hardModeButton.gameObject.SetActive(true);
			if (animate == true) {
				m_switchModesButtonAnimation = m_hardModeButton.getRect().DOPunchScale(Vector2.right * 0.25f, 0.5f, 10, 1);
			}
		}
		else if (m_dataController.playerData.flashlightScreenData.currentGameMode == 2) {
			m_bossRushButton.gameObject.SetActive(true);
		}
		else if (m_dataController.playerData.flashlightScreenData.currentGameMode == 3) {
			m_singleRoomButton.gameObject.SetActive(true);
		}
		else if (m_dataController.playerData.flashlightScreenData.currentGameMode == 4) {
			m_singleBossButton.gameObject.SetActive(true);
		}

		m_dataController.Save();
	}

	/// <summary>
	/// Overloaded charms block every start handler with a punch on the charm container; otherwise
	/// the TV player is disabled before the event is raised. Only play and hard mode also play
	/// sounds.
	/// </summary>
	private void OnPlayPressed() {
		if (m_charmMenu.m_equippedCharmContainer.charmsOverloaded == true) {
			AudioController.Play("ui_error_3");
			m_charmMenu.m_equippedCharmContainer.doPunchPosition();
		}
		else {
			AudioController.Play("UI StartGame");
			m_flashlightTv.setPlayerEnabled(false);
			playPressedAction();
		}
	}

	private void OnHardModePressed() {
		if (m_charmMenu.m_equippedCharmContainer.charmsOverloaded == true) {
			AudioController.Play("ui_error_3");
			m_charmMenu.m_equippedCharmContainer.doPunchPosition();
		}
		else {
			AudioController.Play("UI StartGame");
			m_flashlightTv.setPlayerEnabled(false);
			hardModePressedAction();
		}

	}

	private void OnBossRushPressed() {
		if (m_charmMenu.m_equippedCharmContainer.charmsOverloaded == true) {
			m_charmMenu.m_equippedCharmContainer.doPunchPosition();
		}
		else {
			m_flashlightTv.setPlayerEnabled(false);
			bossRushAction();

		}
	}

	private void OnSingleRoomPressed() {
		if (m_charmMenu.m_equippedCharmContainer.charmsOverloaded == true) {
			m_charmMenu.m_equippedCharmContainer.doPunchPosition();
		}
		else {
			m_flashlightTv.setPlayerEnabled(false);
			singleRoomAction();

		}
	}

	private void OnSingleBossPressed() {
		if (m_charmMenu.m_equippedCharmContainer.charmsOverloaded == true) {
			m_charmMenu.m_equippedCharmContainer.doPunchPosition();
		}
		else {
			m_flashlightTv.setPlayerEnabled(false);
			singleBossAction();
		}
	}


	/// <summary>
	/// Hides arrows at the ends: with five pages, page 0 hides previous and page 4 hides next, and
	/// a single page hides both.
	/// </summary>
	private void refreshArrowButtons(int currentPage) {
		if (currentPage >= m_tabView.pages.Length - 1) {
			m_nextButton.gameObject.SetActive(false);
		}
		else {
			m_nextButton.gameObject.SetActive(true);
		}

		if (currentPage <= 0) {
			m_previousButton.gameObject.SetActive(false);
		}
		else {
			m_previousButton.gameObject.SetActive(true);
		}
	}



	/// <summary>
	/// Resets the preview state before handing off to the store listener.
	/// </summary>
	public void OnStorePressed() {
		refresh();
		storePressedAction();
	}

	private void OnBackPressed() {
		backPressedAction();
	}

	private void OnSettingsPressed() {
		refresh();
		settingsPressedAction();
	}
	/// <summary>
	/// Arrows update from the target index right away; Update updates them again when the tab view
	/// reports the new page. Next is hidden on the last page, so the +1 stays in range.
	/// </summary>
	private void OnNextButton() {
		m_tabView.SetPage(m_currentPage + 1, true);
		refreshArrowButtons(m_currentPage + 1);
	}

	private void OnPreviousButton() {
		m_tabView.SetPage(m_currentPage - 1, true);
		refreshArrowButtons(m_currentPage - 1);
	}

	/// <summary>
	/// Each reference uses Unity's object test, which is false for a missing or destroyed object;
	/// it turns the info preview off and then refreshes the current page.
	/// </summary>
	public void refresh() {
		if (m_infoToggle) {
			m_infoToggle.isOn = false;
		}

		if (m_flashlightPreviewExitButton) {
			m_flashlightPreviewExitButton.SetActive(false);
		}

		if (m_flashlightTvContainer) {
			m_flashlightTvContainer.SetActive(false);

		}

		if (m_currentFlashlight) {
			m_currentFlashlight.refresh();
		}
	}

	#region Purchase
	/// <summary>
	/// Compares cost with souls; with enough souls it marks the flashlight purchased, reselects the
	/// page so its widgets update, notifies the challenge, achievement and journal controllers,
	/// then deducts through the economy controller. E.g. cost 500 with 300 souls opens the store
	/// instead.
	/// </summary>
	private void OnPurchaseFlashlightPressed() {
		GDEFlashlightData data = m_currentFlashlight.flashlightData;

		if (data.cost <= m_dataController.playerData.souls) {
			int cost = data.cost;
			FlashlightState state = m_dataController.playerData.GetFlashlightState(data.Key);
			state.purchased = true;
			// Reads the page from the tab view by index; after Update has synced this is the same
			// page as m_currentFlashlight.
			TabPage t = m_tabView.pages[m_currentPage];
			FlashlightPage page = t.GetComponent<FlashlightPage>();

			page.OnTabSelected();

			m_dailyChallengeController.OnPurchaseFlashlight();
			m_achievementsController.OnPurchaseFlashlight();
			journalController.OnPurchasedFlashlight(state.id);

			m_economyController.purchaseUsingSouls(cost, "flashlight", data.Key);
			m_flashlightTabs.refreshTabs();
		}
		else {
			OnStorePressed();
		}
	}
	#endregion

	/// <summary>
	/// On shows the TV and info window at the current level; off hides them. Afterwards the upgrade
	/// button shows for an unlocked flashlight whose level is at most its upgrades, e.g. level 2
	/// with 3 upgrades, and confirm is hidden so the upgrade flow starts from its first step.
	/// </summary>
	private void OnFlashlightInfo(bool p_isOn) {
		if (m_currentFlashlight == null || m_currentFlashlight.flashlightState == null) {
			return;
		}

		if (p_isOn) {
			m_flashlightPreviewExitButton.gameObject.SetActive(true);
			m_upgradeFlashlightTvBackground.SetActive(false);
			m_flashlightTvBackground.SetActive(true);
			m_flashlightTvContainer.SetActive(true);
			m_flashlightTv.setFlashlight(m_currentFlashlight.flashlightData, m_currentFlashlight.flashlightState.level);
			// The flavour line is the flashlight type followed by " TYPE".
			m_flashlightInfoFlavorText.text = string.Format("{0} TYPE", m_currentFlashlight.flashlightData.flashlightType);
			m_flashlightInfoWindow.setInfo(m_currentFlashlight.flashlightState.id, m_currentFlashlight.flashlightState.level);
		}
		else {
			m_flashlightPreviewExitButton.gameObject.SetActive(false);
			m_flashlightTvContainer.SetActive(false);
			m_flashlightInfoWindow.hide();
		}

		if (!m_currentFlashlight.flashlightState.locked && m_currentFlashlight.flashlightState.level <= m_currentFlashlight.flashlightState.upgrades) {
			m_flashlightUpgradeActivateButton.gameObject.SetActive(true);
		}
		m_flashlightUpgradeConfirmButton.gameObject.SetActive(false);

	}

	#region Upgrade
	/// <summary>
	/// First step of a two-step upgrade: previews level + 1 on the TV with the upgrade background
	/// and price, then swaps the activate button for confirm. E.g. level 2 shows "LEVEL 3 UPGRADE".
	/// </summary>
	private void OnFlashlightUpgradeActivatePressed() {
		m_flashlightPreviewExitButton.gameObject.SetActive(true);
		m_upgradeFlashlightTvBackground.SetActive(true);
		m_flashlightTvBackground.SetActive(false);
		m_flashlightTvContainer.SetActive(true);
		m_flashlightTv.setFlashlight(m_currentFlashlight.flashlightData, m_currentFlashlight.flashlightState.level + 1);

		m_flashlightUpgradeHeader.text = string.Format("LEVEL {0} UPGRADE", m_currentFlashlight.flashlightState.level + 1);
		// N0 gives thousands separators with no decimals, e.g. 1500 becomes "1,500" under a
		// culture that uses commas.
		m_upgradePrice.text = m_currentFlashlight.flashlightState.getUpgradePrice().ToString("N0");

		m_flashlightUpgradeActivateButton.gameObject.SetActive(false);
		m_flashlightUpgradeConfirmButton.gameObject.SetActive(true);

		m_flashlightInfoWindow.setUpgradeInfo(m_currentFlashlight.flashlightState.id, m_currentFlashlight.flashlightState.level + 1);
	}

	/// <summary>
	/// Spends ectoplasm to raise the level by one, or opens the conversion popup with the shortfall
	/// when there isn't enough.
	/// </summary>
	private void OnFlashlightUpgradeConfirmPressed() {
		if (m_currentFlashlight && m_currentFlashlight.flashlightState != null) {
			if (m_dataController.playerData.ectoplasm >= m_currentFlashlight.flashlightState.getUpgradePrice()) {
				// The price is read before level++ so the charged amount matches the price that
				// was just checked.
				int cost = m_currentFlashlight.flashlightState.getUpgradePrice();

				FlashlightState state = m_dataController.playerData.GetFlashlightState(m_currentFlashlight.flashlightData.Key);
				state.level++;

				m_currentFlashlight.refresh();

				// With the info view open it returns to it at the new level; otherwise setting
				// isOn fires onValueChanged, which runs OnFlashlightInfo to open it.
				if (m_infoToggle.isOn == true) {
					m_upgradeFlashlightTvBackground.SetActive(false);
					m_flashlightTvBackground.SetActive(true);
					m_flashlightInfoWindow.setInfo(m_currentFlashlight.flashlightState.id, m_currentFlashlight.flashlightState.level);
					if (m_currentFlashlight.flashlightState.level <= m_currentFlashlight.flashlightState.upgrades) {
						m_flashlightUpgradeActivateButton.gameObject.SetActive(true);
					}
					m_flashlightUpgradeConfirmButton.gameObject.SetActive(false);
				}
				else {
					m_infoToggle.isOn = true;
				}

				m_dailyChallengeController.OnUpgradeFlashlight();
				m_achievementsController.OnUpgradedFlashlight();

				m_economyController.purchaseUsingEctoplasm(cost, "flashlight_upgrade", m_currentFlashlight.flashlightData.Key);
				m_flashlightTabs.refreshTabs();
			}
			else {
				m_flashlightTv.setPlayerEnabled(false);
				m_currencyConversionPopup = m_viewController.open<CurrencyConversionPopup>(ViewDefinition.CURRENCY_CONVERSION_POPUP);
				// Asks for the shortfall only, e.g. price 800 with 500 ectoplasm requests 300.
				m_currencyConversionPopup.setEcoplasmNeeded(m_currentFlashlight.flashlightState.getUpgradePrice() - m_dataController.playerData.ectoplasm);

				// TurnOnTvCamera re-enables the TV player disabled just above once the popup
				// closes.
				m_currencyConversionPopup.closeAction += TurnOnTvCamera;
			}
		}
	}
	#endregion

	#region Daily Challenges
	/// <summary>
	/// The TV player stays disabled while the journal is open; its Closed event brings it back
	/// through TurnOnTvCamera.
	/// </summary>
	public void OnDailyChallengesButton() {
		m_flashlightTv.setPlayerEnabled(false);
		journal = m_viewController.open<Journal>(ViewDefinition.JOURNAL);
		journal.Closed += TurnOnTvCamera;
	}

    #endregion

    private void OnFlashlightPreviewExit() {
		m_flashlightInfoWindow.hide();
		refresh();
	}

	/// <summary>
	/// Unity's == treats a destroyed object as null, so a callback arriving after this screen is
	/// gone does nothing.
	/// </summary>
	private void TurnOnTvCamera() {
		if (this == null) {
			return;
		}

		// Unsubscribes from both sources so a later close doesn't call this again through the old
		// subscription.
		if (m_currencyConversionPopup) {
			m_currencyConversionPopup.closeAction -= TurnOnTvCamera;
		}

		if (journal) {
			journal.Closed -= TurnOnTvCamera;
		}

		if (m_dailyChallengesButton) {
			m_dailyChallengeButton.Initialize();
		}
		// The TV player comes back half a second after the popup or journal closes.
		StartCoroutine(turnTVOnAfterDelay(0.5f));
	}

    /// <summary>
    /// The sticker slides back after the promotion popup closes, unless the sale was bought or
    /// disabled meanwhile.
    /// </summary>
    private void OnClosePromotionPopup() {
		LaunchSaleData data = m_dataController.playerData.launchSaleData;
		if (!data.purchased && !data.disabled) {
			showPromoSticker();
		}
	}

	#region Promo Sticker
	private void OnPromoSticker() {
		hidePromoSticker();
		SalePromotion view = m_viewController.open<SalePromotion>(ViewDefinition.SALE_PROMOTION);
		view.closeAction += OnClosePromotionPopup;
	}

	/// <summary>
	/// Starts the container one width off to the left, e.g. x = -200 for a width of 200, then
	/// slides it to 0 over one second with an overshoot; interactable also restarts the Update
	/// countdown.
	/// </summary>
	private void showPromoSticker() {
		m_promoButton.interactable = true;
		m_promoContainer.anchoredPosition = new Vector2(-m_promoContainer.sizeDelta.x, m_promoContainer.anchoredPosition.y);
		m_promoContainer.DOAnchorPosX(0, 1).SetEase(Ease.OutBack);
	}

	private void hidePromoSticker() {
		// Cleared at once so Update stops the countdown while the sticker slides off to minus its
		// width.
		m_promoButton.interactable = false;
		float newX = -m_promoContainer.sizeDelta.x;
		m_promoContainer.DOAnchorPosX(newX, 1).SetEase(Ease.InBack);
	}
	#endregion

	private IEnumerator turnTVOnAfterDelay(float p_delay) {
		yield return new WaitForSeconds(p_delay);
		m_flashlightTv.setPlayerEnabled(true);
	}
	#endregion
}
