/*
 * Runs the end-of-run results screen as one coroutine. open resets the doubled flag, initializes
 * the experience bar and popups, subscribes to button and purchase events, then starts
 * completeSequence. In CC mode the sequence first shows a boss loot box and waits for it to close.
 * It then applies an owned soul doubler, offers ad-based doubling and plays doubleSoulsAnimation,
 * which doubles totalSoulsCollected in the game state. Game-state flags (collectedReward,
 * usedSoulDoubler, doubledSoulsUsingAds) are saved after each step and checked before it, so
 * reopening the screen for the same game shows badges instead of doubling again.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

using DG.Tweening;

using TMPro;

using EasyMobile;

public class GameCompleteScreen : CnCView {
    //VARIABLES
    public event System.Action doubleSouls = delegate {};
    public event System.Action exit = delegate {};
    public event System.Action share = delegate {};

    //OBJECT REFERENCES
    public RectTransform m_molliHappyRect;
    public GameObject m_circleMask, m_lightMask;
    
    [Space]
    public CanvasGroup m_soulDoublerMaskBackground;
    public CanvasGroup m_soulDoublerEffectOverlay;
    public GameObject m_x2Multiplier, m_x2Particle;
    public GameObject m_x4Multiplier, m_x4Particle;
        
    [Space]
    public SoulCounterView m_soulsEarnedCounter;
    public ExperienceBar m_experienceBar;
    public ExperienceInfoTallyPopup m_experienceInfoTallyPopup;
    public DoubleSoulsPopup m_doubleSoulsPopup;
    public Button m_doubleSoulsButton;
    public IAPItem m_removeAdsItem;
    public Button m_shareButton;
    public Button m_exitButton;
    public CanvasGroup m_exitButtonOverlay;

    [Space]
    public CanvasGroup m_loadingOverlay;
    public TextMeshProUGUI m_loadingLabel;

    [Space, Header("iPhoneX")]
    public RectTransform header;
    public RectTransform footer;

    [HideInInspector]
    public bool isCCMode = false;

    private bool isOpeningBossGift = false;
    private LootBoxRewardScreen bossGiftScreen;

    /// <summary>
    /// Reset to false by open and read once after the ad popup closes; only the public setter or
    /// the ads-removed branch of completeSequence sets it true.
    /// </summary>
    private bool m_soulsDoubled = false;
    public bool soulsDoubled {
        get {return m_soulsDoubled;}
        set {
            m_soulsDoubled = value;
        }
    }

    //METHODS
    public override void open() {
        // Moves the header down and the footer up by fixed offsets to clear the iPhone X screen
        // edges.
        if (m_iPhoneX) {
            header.anchoredPosition = new Vector2(0,-14);
            footer.anchoredPosition = new Vector2(0, 20);
        }
        m_soulsDoubled = false;
        m_experienceBar.Initialize();
        m_experienceInfoTallyPopup.Initialize();
        m_doubleSoulsPopup.Initialize();

        isCCMode = m_gameController.gameState.IsCCMode();

        // addListeners subscribes again on every open, so removeListeners must run between opens
        // or each handler fires more than once.
        addListeners();
        StartCoroutine(completeSequence());
    }
    private IEnumerator completeSequence() {
        if(m_dataController.playerData.adsRemoved) {
            m_removeAdsItem.gameObject.SetActive(false);
        }
        else {
            m_removeAdsItem.setItemId("Remove Ads");
        }
        
        AudioController.Play("Continue");
        
        if(!isCCMode) {
            ((Transform)m_molliHappyRect).DOPunchScale(Vector2.one * 0.25f, 1f, 2, 10f);
        }        

        // SetLoops(-1, Yoyo) pulses the exit overlay in and out with no end.
        m_exitButtonOverlay.DOFade(1f, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

        yield return new WaitForSeconds(1f);

        //BOSS REWARD
        if(isCCMode && !m_gameController.gameState.collectedReward) {
            isOpeningBossGift = true;
            bossGiftScreen = m_viewController.open<LootBoxRewardScreen>(ViewDefinition.LOOT_BOX_REWARDS_SCREEN);
            bossGiftScreen.closeComplete += OnOpenedBossGift;
            bossGiftScreen.setupLootBoxContents(m_gameController.GetGiftContentsPKO(), LootBoxRewardScreen.LootBoxType.BOSS_GIFT);

            // The reward is marked collected and saved as soon as the loot box opens, before the
            // player closes it.
            m_gameController.gameState.collectedReward = true;
            m_dataController.SaveGameState();

            // Waits one frame at a time until OnOpenedBossGift, hooked to closeComplete, clears
            // the flag.
            while(isOpeningBossGift) {
                yield return null;
            }
            m_viewController.close(ViewDefinition.LOOT_BOX_REWARDS_SCREEN);
        }
                
        //DOUBLE SOUL ALREADY PURCHASED
        if(m_dataController.playerData.soulDoublerObtained && !m_gameController.gameState.usedSoulDoubler) {
            yield return StartCoroutine(doubleSoulsAnimation());
            m_gameController.gameState.usedSoulDoubler = true;
            m_dataController.SaveGameState();
        }
        else if (m_dataController.playerData.soulDoublerObtained) {
            m_x2Multiplier.SetActive(true);
            m_x2Particle.SetActive(true);
        }

        //DOUBLE SOULS USING ADS        
        if(!m_dataController.playerData.adsRemoved && !m_gameController.gameState.doubledSoulsUsingAds) {
            if(Application.internetReachability != NetworkReachability.NotReachable && m_dataController.playerData.tutorialData.tutorialGameplayFinished && m_gameController.gameState.totalSoulsCollected > 0) {
                m_doubleSoulsPopup.open();
            }
            while(m_doubleSoulsPopup.gameObject.activeSelf) {
                yield return null;
            }
        }
        else {
            // Ads removed, or ad doubling already used: m_soulsDoubled becomes true, but the next
            // check animates only when doubledSoulsUsingAds is still false.
            yield return new WaitForSeconds(0.25f);
            m_soulsDoubled = true;
        }

        // With an owned doubler and this doubling both applied, souls are doubled twice, e.g. 50
        // becomes 100 then 200, and the second pass shows the x4 badge.
        if(m_soulsDoubled && !m_gameController.gameState.doubledSoulsUsingAds) {
            yield return StartCoroutine(doubleSoulsAnimation());
            m_gameController.gameState.doubledSoulsUsingAds = true;
            m_dataController.SaveGameState();
        }
        else if(m_dataController.playerData.soulDoublerObtained && m_gameController.gameState.doubledSoulsUsingAds) {
            m_x2Multiplier.SetActive(false);
            m_x2Particle.SetActive(false);

            m_x4Multiplier.SetActive(true);
            m_x4Particle.SetActive(true);
        }
        else if (m_gameController.gameState.doubledSoulsUsingAds) {
            m_x2Multiplier.SetActive(true);
            m_x2Particle.SetActive(true);
        }
        
        // Started last; exit and share stay ignored until the bar reports finished.
        m_experienceBar.animateLevelGain();
    }    
    private IEnumerator doubleSoulsAnimation() {
        bool isx4 = false;
        GameObject multiplier = m_x2Multiplier;
        GameObject particle = m_x2Particle;
        
        // An active x2 badge means one doubling has already happened, so this pass is the second
        // and uses the x4 badge and particles.
        if(m_x2Multiplier.activeInHierarchy) {
            isx4 = true;
            multiplier = m_x4Multiplier;
            particle = m_x4Particle;
        }

        // The mask background blocks input while the animation runs.
        m_soulDoublerMaskBackground.blocksRaycasts = true;
        m_soulDoublerMaskBackground.interactable = true;
        m_soulDoublerMaskBackground.DOFade(1f, 0.25f);
        TomUtils.getRect(multiplier).DOShakeAnchorPos(0.5f, 100, 10, 90, false, true);
        m_soulDoublerEffectOverlay.DOFade(1f, 0.5f);
        AudioController.Play("UI-ClaimReward");
        yield return new WaitForSeconds(0.5f);

        // The scale is reset to 1 first, so every run grows from the same size.
        TomUtils.getRect(m_soulDoublerEffectOverlay).localScale = Vector3.one;
        TomUtils.getRect(m_soulDoublerEffectOverlay).DOScale(Vector3.one * 1.2f, 0.5f).SetEase(Ease.OutBack);

        yield return new WaitForSeconds(0.25f);
        m_soulDoublerEffectOverlay.DOFade(0f, 0.25f);

        GameState gameState = m_gameController.gameState;
        // The counter flows from the old total to twice that total, starting at the double-souls
        // button.
        m_soulsEarnedCounter.createRewardFlow(gameState.totalSoulsCollected, gameState.totalSoulsCollected * 2, m_doubleSoulsButton.GetComponent<RectTransform>(), false);
        gameState.totalSoulsCollected = gameState.totalSoulsCollected * 2;
        AudioController.Play("Pickup-Heart");
        
        // When going to x4, the x2 badge is hidden so only one multiplier shows.
        if(isx4) {
            m_x2Multiplier.SetActive(false);
            m_x2Particle.SetActive(false);
        }
        multiplier.SetActive(true);
        particle.SetActive(true);
        
        
        yield return new WaitForSeconds(0.25f);
        m_soulDoublerMaskBackground.blocksRaycasts = false;
        m_soulDoublerMaskBackground.interactable = false;
        m_soulDoublerMaskBackground.DOFade(0f, 0.5f);

        // The final wait lets the mask fade-out finish before the caller continues.
        yield return new WaitForSeconds(0.5f);
    }

    public void addListeners() {
        m_doubleSoulsButton.onClick.AddListener(OnDoubleSoulsButton);
        m_exitButton.onClick.AddListener(OnExitButton);
        m_shareButton.onClick.AddListener(OnShare);
        m_experienceBar.xpInfoTogglePressedAction += OnToggleExperienceInfo;

        m_removeAdsItem.purchaseStartedHandler += OnPurchaseStarted;       
        m_removeAdsItem.purchaseCompleteHandler += OnPurchaseComplete;
        m_removeAdsItem.purchaseFailureHandler += OnPurchaseFailure;
    }
    public void removeListeners() {
        m_doubleSoulsButton.onClick.RemoveListener(OnDoubleSoulsButton);
        m_exitButton.onClick.RemoveListener(OnExitButton);
        m_shareButton.onClick.RemoveListener(OnShare);
        m_experienceBar.xpInfoTogglePressedAction -= OnToggleExperienceInfo;

        m_removeAdsItem.purchaseStartedHandler -= OnPurchaseStarted;
        m_removeAdsItem.purchaseCompleteHandler -= OnPurchaseComplete;
        m_removeAdsItem.purchaseFailureHandler -= OnPurchaseFailure;
    }

    /// <summary>
    /// Lets the boss-gift wait loop in completeSequence continue.
    /// </summary>
    private void OnOpenedBossGift() {
        isOpeningBossGift = false;
    }

    //EVENTS
    public void OnDoubleSoulsButton() {
        doubleSouls();
    }
    public void OnExitButton() {
        // Exit and share do nothing until the experience bar animation has finished.
        if(!m_experienceBar.finished) {
            return;
        }
        exit();
    }
    public void OnShare() {
        if(!m_experienceBar.finished) {
            return;
        }        
        share();
    }
    private void OnToggleExperienceInfo(bool p_value) {
        if(p_value == true) {
            m_experienceInfoTallyPopup.open();
        }
        else {
            m_experienceInfoTallyPopup.close();                
        }
    }

    /// <summary>
    /// The loading overlay shows while a store purchase runs; completion and failure both hide it.
    /// </summary>
    private void OnPurchaseStarted(string p_id) {
        showOverlay("CONNECTING TO STORE...");
    }
    private void OnPurchaseComplete(IAPProduct p_product) {
        hideOverlay();
    }
    private void OnPurchaseFailure(IAPProduct p_product) {
        hideOverlay();
    }

    public void showOverlay(string p_message) {
        m_loadingOverlay.blocksRaycasts = true;
        m_loadingOverlay.interactable = true;
        m_loadingOverlay.DOFade(1, 0.5f);

        m_loadingLabel.text = p_message;
    }
    /// <summary>
    /// Input stays blocked until the fade-out completes, and only then is it released.
    /// </summary>
    public void hideOverlay() {
        m_loadingOverlay.DOFade(0, 0.5f).OnComplete(delegate() {
            m_loadingOverlay.blocksRaycasts = false;
            m_loadingOverlay.interactable = false;
        });
    }
}
