/*
 * Presents an ads-removal sale offer, either as a timed launch sale or as the regular pack, and
 * walks the buyer through its rewards after a purchase. initialize chooses the store item and the
 * layout and hooks the purchase callbacks. open plays the entrance animation, and when it ends a
 * looping attention pulse starts. While the launch sale runs, Update redraws the countdown each
 * frame and closes the view once it reaches zero. A successful purchase starts a coroutine that
 * reuses one reward screen for three rewards in a fixed order, waits for each to be dismissed,
 * then closes both views.
 */
using System.Collections;
using DG.Tweening;
using EasyMobile;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class SalePromotion : CnCView
{
    public TextMeshProUGUI m_timeRemaining;
    public IAPItem m_launchSaleItem;
    public TextMeshProUGUI m_adsRemovalOriginalPrice;
    public Button m_closeButton;
    public CanvasGroup m_loadingOverlay;
    public TextMeshProUGUI m_loadingLabel;

    [Header("Animation")]
    public CanvasGroup m_background;
    public RectTransform m_container;
    public RectTransform m_noAdsRect;
    public RectTransform m_gooberRect;
    public RectTransform m_gorgersLampRect;
    public RectTransform m_buyNowRect;
    
    [Header("Misc")]
    public TextMeshProUGUI m_title;
    public TextMeshProUGUI m_subTitle;
    public GameObject m_timeRemainingSubText;
    public GameObject m_originalPriceObject;

    /// <summary>
    /// True only while the launch sale countdown should run. initialize clears it when no sale is
    /// available, and Update clears it once the deadline passes, so Update stops touching the
    /// timer.
    /// </summary>
    private bool m_updateTime;
    private Sequence m_sequence;
    private LootBoxRewardScreen m_rewardScreen;
    /// <summary>
    /// Set by OnLootBoxOpened and polled by showAllRewards. Each reward step clears it before
    /// waiting, so an earlier dismissal cannot skip the next reward.
    /// </summary>
    private bool m_closeLootBoxClicked;
    
    /// <summary>
    /// Raised from close before the base close runs. It starts as an empty lambda, so invoking it
    /// never needs a null check.
    /// </summary>
    public event System.Action closeAction = () => {};
    
    public override void initialize(ApplicationController p_controller)
    {
        base.initialize(p_controller);

        // With a live launch sale the sale item is used and the countdown runs. Otherwise the view
        // becomes a plain ads-free offer, with the timer, its caption and the original price
        // hidden.
        if (m_dataController.playerData.launchSaleData.available())
        {
            m_launchSaleItem.setItemId("Launch Sale - Ads Free Pack");
            m_updateTime = true;
        }
        else
        {
            // reconfigure the IAP item.
            m_launchSaleItem.setItemId("Ads Free Pack");

            // change the title text
            m_title.text = "ADS FREE PACK";
            m_subTitle.text = "SPOOKY GOOD DEAL!!";
            
            // hide the time remaining text
            m_timeRemainingSubText.SetActive(false);
            
            // hide the original price text
            m_originalPriceObject.SetActive(false);

            // hide the actual timer
            TomUtils.SetActive(m_timeRemaining, false);

            m_updateTime = false;
        }
        
        // The regular pack's localized price fills the original-price label in both modes. When
        // the store returns no product, the label reads "Not available".
        Product product = InAppPurchasing.GetProduct("Ads Free Pack");
        if (product != null)
        {
            m_adsRemovalOriginalPrice.text = product.metadata.localizedPriceString;    
        }
        else
        {
            m_adsRemovalOriginalPrice.text = "Not available";
        }

        m_launchSaleItem.purchaseStartedHandler += OnPurchaseStart;
        m_launchSaleItem.purchaseCompleteHandler += OnPurchaseSuccessful;
        m_launchSaleItem.purchaseFailureHandler += OnPurchaseFailure;

        m_closeButton.onClick.AddListener(OnClosePromotion);
    }

    public override void open()
    { 
        m_background.alpha = 0f;
        m_background.DOFade(1f, 0.5f);
        
        m_container.localScale = Vector3.zero;
        // The elastic scale-in takes one second, and only its completion starts the looping pulse
        // in animate.
        m_container.DOScale(Vector3.one, 1f).SetEase(Ease.OutElastic).OnComplete(animate);
    }

    public override void close()
    {
        closeAction();
        base.close();
    }

    public void Update()
    {
        if (!m_updateTime) return;
        
        LaunchSaleData data = m_dataController.playerData.launchSaleData;
        
        // timeLeft is compared against the current local tick count, so it acts as an absolute
        // deadline in DateTime ticks rather than a duration.
        long timeRemaining = data.timeLeft - System.DateTime.Now.Ticks;

        if (timeRemaining > 0)
        {
            System.TimeSpan span = new System.TimeSpan(timeRemaining);
            
            // Hours come from TotalHours so they do not wrap at a day; for example, 1 day, 2 h, 3
            // min and 4 s left shows "26:03:04".
            m_timeRemaining.text = string.Format("{0}:{1}:{2}", 
                ((int)span.TotalHours).ToString("D2"), 
                span.Minutes.ToString("D2"), 
                span.Seconds.ToString("D2"));
        }
        else
        {
            // hide the sale promotion because the time is up.
            m_updateTime = false;
            // The flag is cleared first so later frames do not ask the view controller to close
            // the view again.
            m_viewController.close(ViewDefinition.SALE_PROMOTION);
        }
    }

    private void animate()
    {
        float strength = 0.1f;
        float duration = 1f;

        // Each pulse lasts one second and the next starts half a second later, so pulses begin at
        // 0, 0.5, 1.0 and 1.5 s and one pass lasts 2.5 s.
        float delayToNext = duration * 0.5f;

        m_sequence = DOTween.Sequence();

        m_sequence.Append(m_noAdsRect.DOPunchScale(Vector3.one * strength, duration, 2, 1f));
        m_sequence.Insert(delayToNext, m_gooberRect.DOPunchScale(Vector3.one * strength, duration, 2, 1f));
        m_sequence.Insert(delayToNext * 2f, m_gorgersLampRect.DOPunchScale(Vector3.one * strength, duration, 2, 1f));
        m_sequence.Insert(delayToNext * 3f, m_buyNowRect.DOPunchScale(Vector3.one * strength, duration, 2, 1f));

        // A loop count of -1 repeats the whole pass without end.
        m_sequence.SetLoops(-1);
    }

    private void showLoadingOverlay(string p_message)
    {
        // Blocking raycasts stops taps on the offer while the store is busy. The label text
        // changes at once while the overlay fades in over half a second.
        m_loadingOverlay.blocksRaycasts = true;
        m_loadingOverlay.DOFade(1f, 0.5f);

        m_loadingLabel.text = p_message;
    }

    private void hideLoadingOverlay()
    {
        m_loadingOverlay.blocksRaycasts = false;
        m_loadingOverlay.DOFade(0f, 0.5f);
    }

    #region IAP LOGIC

    /// <summary>
    /// The buy button is disabled here so no second purchase request can start until
    /// OnPurchaseFailure enables it again.
    /// </summary>
    void OnPurchaseStart(string p_id)
    {
        // disable the button.
        m_launchSaleItem.m_purchaseButton.interactable = false;
        
        showLoadingOverlay("CONNECTING TO STORE...");
    }

    void OnPurchaseSuccessful(IAPProduct p_product)
    {
        // by the end of this, the player will have seen the ads removal, a pup charm and a gorgers lamp as rewards.
        LaunchSaleData launchSaleData = m_dataController.playerData.launchSaleData;
         
        // Marks the sale as bought on the shared player data before any reward screen opens.
        launchSaleData.purchased = true;
        
        hideLoadingOverlay();

        StartCoroutine(showAllRewards());
    }

    void OnPurchaseFailure(IAPProduct p_product)
    {
        // Re-enabling the button lets the player retry after dismissing the failure popup.
        m_launchSaleItem.m_purchaseButton.interactable = true;
        
        hideLoadingOverlay();

        // failed to purchase. Tell the player to try again.
        GenericPopupChoice screen = m_viewController.open<GenericPopupChoice>(ViewDefinition.GENERIC_POPUP_CHOICE);
        screen.setPopupInfo("UH-OH", "SOMETHING WENT WRONG WITH YOUR PURCHASE, PLEASE TRY AGAIN.", false);
    }

    #endregion

    void OnClosePromotion()
    {
        // These checks use Unity's object test, so a destroyed item or button is skipped rather
        // than touched.
        if (m_launchSaleItem && m_launchSaleItem.m_purchaseButton)
        {
            m_launchSaleItem.m_purchaseButton.interactable = false;
        }

        if (m_closeButton)
        {
            // Removing the listener makes a second tap do nothing while the view is closing.
            m_closeButton.onClick.RemoveListener(OnClosePromotion);
        }

        // If the view controller reports that it did not close the view, close runs directly so
        // closeAction still fires.
        if (!m_viewController.close(ViewDefinition.SALE_PROMOTION))
        {
            close();
        }
    }

    IEnumerator showAllRewards()
    {
        // The close button is detached first so the promotion cannot be dismissed while the
        // rewards are shown.
        m_closeButton.onClick.RemoveListener(OnClosePromotion);
        
        // remove ads
        m_rewardScreen = m_viewController.open<LootBoxRewardScreen>(ViewDefinition.LOOT_BOX_REWARDS_SCREEN);
        // One reward screen is opened once and reconfigured for each of the three rewards. Each
        // step subscribes to closeComplete, clears the flag, then yields one frame at a time until
        // OnLootBoxOpened sets it.
        m_rewardScreen.setupIapReward("Remove Ads", LootBoxRewardScreen.LootBoxType.NORMAL);
        m_rewardScreen.closeComplete += OnLootBoxOpened;
        m_closeLootBoxClicked = false;
        while (!m_closeLootBoxClicked)
        {
            yield return null;
        }

        // pup charm
        m_rewardScreen.setupCharmReward(m_dataController.playerData.charmData.GetCharmState(GameDataEditor.GDEItemKeys.Charm_pupCharm), LootBoxRewardScreen.LootBoxType.NORMAL);
        m_rewardScreen.closeComplete += OnLootBoxOpened;
        m_closeLootBoxClicked = false;
        while (!m_closeLootBoxClicked)
        {
            yield return null;
        }

        // give them the gorger lamp.
        m_rewardScreen.setupFlashlightReward(m_dataController.playerData.GetFlashlightState(GameDataEditor.GDEItemKeys.Flashlight_GorgersLamp), LootBoxRewardScreen.LootBoxType.NORMAL);
        m_rewardScreen.closeComplete += OnLootBoxOpened;
        m_closeLootBoxClicked = false;
        while (!m_closeLootBoxClicked)
        {
            yield return null;
        }

        // finally close the loot box.
        m_viewController.close(ViewDefinition.LOOT_BOX_REWARDS_SCREEN);

        // close the sale promotion
        m_viewController.close(ViewDefinition.SALE_PROMOTION);
    }

    /// <summary>
    /// Handler for the reward screen's closeComplete. It only raises the flag that the waiting
    /// loops in showAllRewards poll.
    /// </summary>
    void OnLootBoxOpened()
    {
        m_closeLootBoxClicked = true;
    }
}
