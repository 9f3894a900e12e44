/*
 * Runs a gift box reveal. Initialize resets the box and hooks up the open button, and
 * setupContents queues a GiftContents and shows its first reward. Clicking the open button starts
 * the box Animator, and its open event calls startRewardAnimation, which flies m_fakeRewardRect
 * onto the current popup's icon and fades the reward view in. Each reveal ends in
 * OnPrizeOpenSequenceComplete, which offers Next while rewards remain. Next grants the shown
 * reward and swaps in the following one behind an overlay fade. Collect grants the last shown
 * reward and raises Collected.
 */
using GameDataEditor;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LootBoxRewardView : ViewComponent
{
    /// <summary>
    /// When true, opening costs 5000 souls unless the ghost gift key is held, and the close button
    /// gets wired up.
    /// </summary>
    public    bool                   m_isGhostGiftView;
    public    GameObject             m_priceLayout;
    public    TextMeshProUGUI        m_price;
    public    GameObject             m_ghostKey;
    public    GameObject             m_subTitleContainer;
    public    Button                 m_closeButton;
    public    CanvasGroup            m_lootBoxView;
    public    RectTransform          m_lootBoxRect;
    public    Image                  m_lootBoxImage;
    public    Animator               m_lootBoxAnimator;
    public    LootBoxOpenAnimationEvent m_lootBoxAnimationEvent;
    public    RectTransform          m_fakeRewardRect;
    public    Image                  m_fakeRewardImage;
    public    CanvasGroup            m_rewardView;
    public    SoulRewardPopup        m_soulRewardPopup;
    public    EctoplasmRewardPopup   m_ectoplasmRewardPopup;
    public    CpRewardPopup          m_cpRewardPopup;
    public    CharmRewardPopup       m_charmRewardPopup;
    public    FlashlightRewardPopup  m_flashlightRewardPopup;
    public    iAPRewardPopup         m_iapRewardPopup;
    public    CanvasGroup            m_tutorialFingerCanvas;
    public    Animator               m_tutorialFinger;
    public    Button                 m_openButton;
    public    Button                 m_collectButton;
    public    CanvasGroup            m_nextOverlay;
    public    Button                 m_nextButton;

    /// <summary>
    /// Raised by collect or close. The empty default handler lets it be invoked when nothing has
    /// subscribed.
    /// </summary>
    public event System.Action Collected = () => { };

    /// <summary>
    /// Saved in Initialize and restored in OnOpenLootBox, so the box opens at its recorded place
    /// and size once the jump tween is killed.
    /// </summary>
    protected UnityEngine.Vector2 m_originalLootBoxPosition;
    /// <summary>
    /// Holds the box's sizeDelta, not its localScale.
    /// </summary>
    protected Vector2             m_originLootBoxScale;
    /// <summary>
    /// The idle jump loop, started by the setup methods when setupLootBox is true and completed
    /// with Kill(true) when the box opens.
    /// </summary>
    private   Sequence            m_jumpSequence;
    protected CharmState          m_charmState;
    protected FlashlightState     m_flashlightState;
    /// <summary>
    /// Destination of the reward flight in startRewardAnimation. Every setup method sets it, so a
    /// setup must run before the box's open event fires.
    /// </summary>
    protected RectTransform       m_currentIcon;
    protected float               m_originY;
    /// <summary>
    /// The popup shown right now. nextContent hides it before it shows the next reward.
    /// </summary>
    protected RectTransform       m_currentRewardPopup;
    /// <summary>
    /// Queue of pending rewards. Each field is zeroed or emptied as soon as its popup has been set
    /// up.
    /// </summary>
    protected GiftContents        contents;
    /// <summary>
    /// Passed to every setup made by nextContent. setupContents sets it to true, and nothing in
    /// this class sets it back.
    /// </summary>
    protected bool                shouldSetupLootBox;

    public override void Initialize()
    {
        base.Initialize();

        // Keeps contents non-null before setupContents is called.
        contents = new GiftContents();

        m_originalLootBoxPosition = this.m_lootBoxRect.anchoredPosition;
        m_originLootBoxScale = this.m_lootBoxRect.sizeDelta;

        m_lootBoxView.alpha = 1f;
        m_lootBoxRect.gameObject.SetActive(true);
        m_lootBoxRect.localScale = Vector3.one;
        m_lootBoxImage.enabled = true;

        // The Animator stays off until OnOpenLootBox turns it on. Its open event then drives
        // startRewardAnimation.
        m_lootBoxAnimator.gameObject.SetActive(false);
        // Removing before adding keeps a single subscription when Initialize runs more than once.
        m_lootBoxAnimationEvent.openAction -= this.startRewardAnimation;
        m_lootBoxAnimationEvent.openAction += this.startRewardAnimation;
        m_fakeRewardRect.gameObject.SetActive(false);

        m_rewardView.alpha = 0f;

        // The soul, ectoplasm and IAP popups are optional and null-checked. The CP, charm and
        // flashlight popups must be assigned.
        if (m_soulRewardPopup)
        {
            m_soulRewardPopup.Initialize();
            TomUtils.SetActive(m_soulRewardPopup, false);
        }

        if (m_ectoplasmRewardPopup)
        {
            m_ectoplasmRewardPopup.Initialize();
            TomUtils.SetActive(m_ectoplasmRewardPopup, false);
        }

        m_cpRewardPopup.Initialize();
        TomUtils.SetActive(m_cpRewardPopup, false);

        m_charmRewardPopup.Initialize();
        TomUtils.SetActive(m_charmRewardPopup, false);

        m_flashlightRewardPopup.Initialize();
        TomUtils.SetActive(m_flashlightRewardPopup, false);

        if (m_iapRewardPopup)
        {
            m_iapRewardPopup.Initialize();
            TomUtils.SetActive(m_iapRewardPopup, false);
        }

        m_tutorialFingerCanvas.alpha = 1f;
        m_tutorialFinger.gameObject.SetActive(true);

        // Resting y of this view, which open() tweens back to.
        m_originY = rect.anchoredPosition.y;

        // Clearing first keeps a single OnOpenLootBox listener across repeated Initialize calls.
        m_openButton.onClick.RemoveAllListeners();
        TomUtils.SetActive(m_openButton, true);
        m_openButton.onClick.AddListener(OnOpenLootBox);

        // In the ghost gift view, a held key hides the price. Otherwise the 5000-soul price shows,
        // formatted as "5,000" under an English culture. OnOpenLootBox checks the same 5000, so
        // both must change together.
        if (m_isGhostGiftView)
        {
            if (m_dataController.playerData.ghostGiftData.keyObtained)
            {
                m_priceLayout.SetActive(false);
                m_ghostKey.SetActive(true);
            }
            else
            {
                m_priceLayout.SetActive(true);
                m_ghostKey.SetActive(false);
                m_price.text = 5000.ToString("N0");
            }
            m_closeButton.onClick.RemoveAllListeners();
            m_closeButton.onClick.AddListener(OnCloseButton);
        }
    }

    public void open()
    {
        float origin_y = this.m_originY;
        // Places the view just below the controller's rect, then springs it up to m_originY over
        // one second. For example, with a controller height of 1920 and a view height of 800, y =
        // -960 - 400 = -1360.
        float y = -(TomUtils.getRect(this.m_viewController).rect.height * 0.5f) - (this.rect.sizeDelta.y * 0.5f);
        this.rect.anchoredPosition = new Vector2(this.rect.anchoredPosition.x, y);
        this.rect.DOAnchorPosY(origin_y, 1.0f).SetEase(Ease.OutBack);
    }

    public Tweener close(float p_duration)
    {
        // Uses the same off-screen y as open and returns the tweener, so the caller can chain it
        // or wait on it.
        float y = -(TomUtils.getRect(this.m_viewController).rect.height * 0.5f) - (this.rect.sizeDelta.y * 0.5f);
        this.rect.anchoredPosition = new Vector2(this.rect.anchoredPosition.x, y);
        return this.rect.DOAnchorPosY(y, p_duration).SetEase(Ease.InBack);
    }

    private bool hasMoreContent()
    {
        // nextContent clears each field as it shows it, so this reports whether anything is left
        // after the current popup. For 100 souls plus a charm id, it is still true after the souls
        // are shown.
        return contents.souls > 0 || contents.ectoplasm > 0 || !string.IsNullOrEmpty(contents.charm) || !string.IsNullOrEmpty(contents.flashlight) || !string.IsNullOrEmpty(contents.iap);
    }

    private void nextContent()
    {
        // Only one reward popup is visible at a time.
        if (m_currentRewardPopup)
            TomUtils.SetActive(m_currentRewardPopup, false);

        // The order is fixed: souls, ectoplasm, charm, flashlight, then IAP. Each call shows one
        // reward, and nothing happens when all fields are empty.
        if (contents.souls > 0)
        {
            setupSoulReward(contents.souls, shouldSetupLootBox);
            contents.souls = 0;
        }
        else if (contents.ectoplasm > 0)
        {
            setupEctoplasmReward(contents.ectoplasm, shouldSetupLootBox);
            contents.ectoplasm = 0;
        }
        else if (!string.IsNullOrEmpty(contents.charm))
        {
            // Charm and flashlight ids are resolved to the player's own state before setup.
            setupCharmReward(m_dataController.playerData.charmData.GetCharmState(contents.charm), shouldSetupLootBox);
            contents.charm = string.Empty;
        }
        else if (!string.IsNullOrEmpty(contents.flashlight))
        {
            setupFlashlightReward(m_dataController.playerData.GetFlashlightState(contents.flashlight), shouldSetupLootBox);
            contents.flashlight = string.Empty;
        }
        else if (!string.IsNullOrEmpty(contents.iap))
        {
            setupIapReward(contents.iap, shouldSetupLootBox);
            contents.iap = string.Empty;
        }
    }

    /// <summary>
    /// Replaces the queue and shows its first reward straight away, with the loot box setup.
    /// </summary>
    public void setupContents(GiftContents p_contents)
    {
        shouldSetupLootBox = true;
        contents = p_contents;

        nextContent();
    }

    public void setupSoulReward(int souls, bool setupLootBox = true)
    {
        // Starts the tutorial finger and the box's idle jump. The same block opens every setup
        // method.
        if (setupLootBox)
        {
            m_tutorialFinger.Play("UpAndDown");
            m_jumpSequence = TweenUtility.DoJumpSequence(m_lootBoxRect, 0.2f, 1.52f, 10f, null);
        }

        // The flying icon starts at the centre and takes the popup icon's size, so the flight
        // lands at a matching size.
        m_fakeRewardRect.anchoredPosition = Vector2.zero;
        m_fakeRewardImage.sprite = ResourceManager.GetIcon("soul-reward-icon_24x24");

        m_currentIcon = m_soulRewardPopup.icon.rectTransform;
        m_fakeRewardRect.sizeDelta = m_currentIcon.sizeDelta;

        m_soulRewardPopup.setSoulIncrease(souls);
        TomUtils.SetActive(m_soulRewardPopup, true);

        // Recorded so nextContent can hide this popup later.
        m_currentRewardPopup = m_soulRewardPopup.rect;
    }

    public void setupEctoplasmReward(int ectoplasm, bool setupLootBox = true)
    {
        if (setupLootBox)
        {
            m_tutorialFinger.Play("UpAndDown");
            m_jumpSequence = TweenUtility.DoJumpSequence(m_lootBoxRect, 0.2f, 1.52f, 10f, null);
        }

        m_fakeRewardRect.anchoredPosition = Vector2.zero;
        m_fakeRewardImage.sprite = ResourceManager.GetIcon("ectoplasm-reward-icon_24x24");

        m_currentIcon = m_ectoplasmRewardPopup.icon.rectTransform;
        m_fakeRewardRect.sizeDelta = m_currentIcon.sizeDelta;

        m_ectoplasmRewardPopup.setEctoplasmIncrease(ectoplasm);
        TomUtils.SetActive(m_ectoplasmRewardPopup, true);

        m_currentRewardPopup = m_ectoplasmRewardPopup.rect;
    }

    public void setupCharmReward(CharmState p_charmState, bool setupLootBox = true)
    {
        if (setupLootBox)
        {
            m_tutorialFinger.Play("UpAndDown");
            m_jumpSequence = TweenUtility.DoJumpSequence(m_lootBoxRect, 0.2f, 1.52f, 10f, null);
        }

        m_charmState = p_charmState;
        GDECharmData charmData   = new GDECharmData(m_charmState.id);
        m_fakeRewardRect.anchoredPosition = Vector2.zero;
        m_fakeRewardImage.sprite     = ResourceManager.GetIcon(charmData.icon);
        m_currentIcon                = m_charmRewardPopup.m_charmView.m_icon.rectTransform;
        m_fakeRewardRect.sizeDelta   = m_currentIcon.sizeDelta;

        m_charmRewardPopup.setCharm(m_charmState.id, true);
        TomUtils.SetActive(m_charmRewardPopup, true);

        m_currentRewardPopup = m_charmRewardPopup.rect;
    }

    public void setupFlashlightReward(FlashlightState p_flashlight, bool setupLootBox = true)
    {
        if (setupLootBox)
        {
            m_tutorialFinger.Play("UpAndDown");
            m_jumpSequence = TweenUtility.DoJumpSequence(m_lootBoxRect, 0.2f, 1.52f, 10f, null);
        }

        m_flashlightState = p_flashlight;

        GDEFlashlightData flashlightData = new GDEFlashlightData(m_flashlightState.id);
        m_fakeRewardRect.anchoredPosition = Vector2.zero;
        // Flashlight icons are looked up as the data's spritePath followed by "-icon".
        m_fakeRewardImage.sprite     = ResourceManager.GetIcon(string.Format("{0}-icon", flashlightData.spritePath));
        m_currentIcon                = m_flashlightRewardPopup.m_flashlightIcon.rectTransform;
        m_fakeRewardRect.sizeDelta   = m_currentIcon.sizeDelta;

        m_flashlightRewardPopup.SetFlashlight(m_flashlightState.id, false);
        TomUtils.SetActive(m_flashlightRewardPopup, true);

        m_currentRewardPopup = m_flashlightRewardPopup.rect;
    }

    public void setupIapReward(string p_iapReward, bool setupLootBox = true)
    {
        if (setupLootBox)
        {
            m_tutorialFinger.Play("UpAndDown");
            m_jumpSequence = TweenUtility.DoJumpSequence(m_lootBoxRect, 0.2f, 1.52f, 10f, null);
        }

        m_fakeRewardRect.anchoredPosition = Vector2.zero;
        // The IAP icon sprite comes from the popup itself, not from ResourceManager.
        m_fakeRewardImage.sprite = m_iapRewardPopup.getIAPIconSprite(p_iapReward);

        m_currentIcon = m_iapRewardPopup.m_icon.rectTransform;
        m_fakeRewardRect.sizeDelta = m_currentIcon.sizeDelta;

        m_iapRewardPopup.setItem(p_iapReward);
        TomUtils.SetActive(m_iapRewardPopup, true);

        m_currentRewardPopup = m_iapRewardPopup.rect;
    }

    private void OnOpenLootBox()
    {
        // For a ghost gift without the key, too few souls makes the click do nothing and the box
        // stays closed. Otherwise 5000 souls are spent before the reveal.
        if(m_isGhostGiftView && !m_dataController.playerData.ghostGiftData.keyObtained)
        {
            if(m_dataController.playerData.souls < 5000)
            {
                return;
            }
            m_economyController.purchaseUsingSouls(5000, "GhostGift", "Ghost Gift");
        }

        if (m_isGhostGiftView)
        {
            m_subTitleContainer.SetActive(false);
        }

        // Kill(true) completes the jump before the box is reset to its recorded rect.
        if (this.m_jumpSequence != null && this.m_jumpSequence.IsActive())
        {
            m_jumpSequence.Kill(true);
        }

        this.m_effectsController.ScreenFlash(3, default(Color));

        this.m_lootBoxRect.anchoredPosition = this.m_originalLootBoxPosition;
        this.m_lootBoxRect.sizeDelta = this.m_originLootBoxScale;

        // Swaps the static image for the Animator, whose open event later calls
        // startRewardAnimation.
        this.m_lootBoxAnimator.gameObject.SetActive(true);
        this.m_lootBoxImage.enabled = false;

        this.m_tutorialFingerCanvas.DOFade(0f, 0.5f);

        // The open button is unhooked and hidden, so the box opens once per Initialize.
        this.m_openButton.onClick.RemoveListener(OnOpenLootBox);
        this.m_openButton.gameObject.SetActive(false);

        if(m_closeButton)
        {
            TomUtils.SetActive(m_closeButton, false);
        }

        AudioController.Play("UI-GiftBoxOpen");
    }

    /// <summary>
    /// Called by the Animator's open event. The sequence is a 0.25 s flight to the icon, a 0.25 s
    /// pause, a 0.5 s bounce from scale 1.5 to 1, and a 0.5 s cross-fade with the reward view in
    /// and the box out. After 1.5 s in all, the buttons are set up.
    /// </summary>
    private void startRewardAnimation()
    {
        m_lootBoxRect.localScale = Vector3.one;
        this.m_effectsController.ScreenShake(2f);
        this.m_fakeRewardRect.gameObject.SetActive(true);
        this.m_fakeRewardRect.localScale = new Vector3(1.5f, 1.5f, 1f);
        this.m_rewardView.blocksRaycasts = true;
        this.m_rewardView.interactable = true;

        Sequence sequence = DOTween.Sequence();
        // The icon position is read once, when the sequence is built, and is not followed
        // afterwards.
        Vector2 iconPosition = this.m_currentIcon.position;
        sequence.Append(this.m_fakeRewardRect.DOMove(iconPosition, 0.25f, false));
        sequence.AppendInterval(0.25f);
        sequence.Append(this.m_fakeRewardRect.DOScale(1f, 0.5f).SetEase(Ease.OutBounce));
        sequence.Append(this.m_rewardView.DOFade(1f, 0.5f));
        sequence.Join(this.m_lootBoxView.DOFade(0f, 0.5f));
        sequence.AppendCallback(new TweenCallback(OnPrizeOpenSequenceComplete));
    }

    private void OnPrizeOpenSequenceComplete()
    {
        // Both buttons are cleared and hidden first, so at most one shows, with a single listener.
        if(m_nextButton)
        {
            m_nextButton.onClick.RemoveAllListeners();
            TomUtils.SetActive(m_nextButton, false);
        }

        if(m_collectButton)
        {
            m_collectButton.onClick.RemoveAllListeners();
            TomUtils.SetActive(m_collectButton, false);
        }

        // Next shows only if a reward remains and the button exists. Otherwise Collect shows, and
        // neither shows if Collect is unassigned.
        if(hasMoreContent() && m_nextButton)
        {
            m_nextButton.onClick.AddListener(OnNextButon);
            TomUtils.SetActive(m_nextButton, true);
        }
        else if (m_collectButton)
        {
            m_collectButton.onClick.AddListener(OnCollectButton);
            TomUtils.SetActive(m_collectButton, true);
        }
    }

    private void OnNextContentAnimationComplete()
    {
        m_nextOverlay.interactable = false;
        m_nextOverlay.blocksRaycasts = false;
    }

    /// <summary>
    /// Grants the current popup's reward before nextContent replaces it. The overlay blocks input
    /// while it fades in for 0.5 s. The swap and button refresh happen at full opacity, then the
    /// overlay fades out and stops blocking.
    /// </summary>
    private void OnNextButon()
    {
        GrantRewards();

        AudioController.Play("UI-Whoosh");

        m_nextOverlay.interactable = true;
        m_nextOverlay.blocksRaycasts = true;

        Sequence sequence = DOTween.Sequence();
        sequence.Append(m_nextOverlay.DOFade(1f, 0.5f));
        sequence.AppendCallback(new TweenCallback(nextContent));
        sequence.AppendCallback(new TweenCallback(OnPrizeOpenSequenceComplete));
        sequence.Append(m_nextOverlay.DOFade(0f, 0.5f));
        sequence.AppendCallback(new TweenCallback(OnNextContentAnimationComplete));
    }

    private void OnCollectButton()
    {
        // Grants the last shown reward, then strips the listeners so a second tap cannot grant it
        // again.
        GrantRewards();

        if(m_collectButton)
        {
            m_collectButton.onClick.RemoveAllListeners();
        }

        if (m_nextButton)
        {
            m_nextButton.onClick.RemoveAllListeners();
        }

        Collected();
    }

    private void GrantRewards()
    {
        // Only the charm, soul and ectoplasm popups grant here, and only the one that is active,
        // which is the reward on screen.
        if (m_charmRewardPopup && TomUtils.isActive(m_charmRewardPopup))
        {
            m_charmRewardPopup.giveEctoplasm();
        }

        if (m_soulRewardPopup && TomUtils.isActive(m_soulRewardPopup))
        {
            m_soulRewardPopup.giveSouls();
        }

        if (m_ectoplasmRewardPopup && TomUtils.isActive(m_ectoplasmRewardPopup))
        {
            m_ectoplasmRewardPopup.giveEctoplasm();
        }
    }

    /// <summary>
    /// Raises Collected without granting anything.
    /// </summary>
    private void OnCloseButton()
    {
        m_closeButton.onClick.RemoveListener(OnCollectButton);
        m_collectButton.onClick.RemoveListener(OnCollectButton);
        Collected();
    }
}
