/*
 * Runs the daily challenges screen, with one DailyChallengeView per current challenge. It pays
 * rewards when a challenge is claimed and unlocks a loot box once every challenge is claimed.
 * Opening the box hides the challenge list and shows a charm reward; after the reward is
 * collected, the list comes back behind a white screen fade. Claim and reroll requests arrive
 * through each view's events, and refresh recomputes the remaining count and the box state after
 * each change. Update shows the time left until midnight and handles the back button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using TMPro;

public class DailyChallengesPopup : CnCView
{
    public const string TIME_REMAINING_FORMAT = "<color=#EEE287FF>TIME REMAINING:</color> {0}";

    public event Action closeAction = () => { };

    public CanvasGroup m_background;
    public RectTransform m_popupContainer;
    public UnityEngine.UI.Button m_exitButton;

    public TextMeshProUGUI m_timeRemainingLabel;
    public TextMeshProUGUI m_challengesRemainingLabel;
    public DailyChallengeLootBox m_lootBox;
    public RerollChallengePopup m_rerollPopup;

    public CanvasGroup m_challengeViewLayout;
    public CanvasGroup m_rewardView;
    public CharmRewardPopup m_charmRewardView;
    public UnityEngine.UI.Button m_exitCharmRewardButton;
    public LootBoxRewardView m_lootBoxRewardView;

    public List<DailyChallengeView> m_dailyChallengeViews;

    private Vector2 m_popupOriginPosition;
    /// <summary>
    /// Seconds between countdown label updates; open sets it to 60.
    /// </summary>
    private float m_updateTimeRemainingDelay;
    private float m_updateTimeRemainingTimer;
    private Vector2 m_lootboxViewOrigin;

    public override void open()
    {
        PlayerData playerData = m_dataController.playerData;

        // With fewer than three challenges, a fresh set is loaded, stamped with today's date and
        // saved.
        if (m_dataController.playerData.dailyChallengeData.currentChallenges.Count < 3)
        {
            m_dailyChallengeController.reloadDailyChallenges();
            m_dataController.playerData.dailyChallengeData.lastLoadedDailyChallenge = DateTime.Today.Ticks;
            m_dataController.Save();
        }
        
        m_lootBox.Initialize();
        m_lootBox.SetLocked();
        m_lootBox.openAction += OnOpenLootBox;
        m_lootboxViewOrigin = m_lootBox.rect.anchoredPosition;

        m_rerollPopup.Initialize();
        m_rerollPopup.gameObject.SetActive(false);

        m_rewardView.alpha = 0;
        m_rewardView.blocksRaycasts = false;
        m_rewardView.interactable = false;
        m_charmRewardView.Initialize();

        // Each view reads the challenge at its own index, so the player data needs at least as
        // many challenges as there are views.
        for (int i = 0; i < m_dailyChallengeViews.Count; i++)
        {
            m_dailyChallengeViews[i].Initialize();
            m_dailyChallengeViews[i].SetDailyChallenge(playerData.dailyChallengeData.currentChallenges[i]);
            m_dailyChallengeViews[i].Rerolled += OnRerollActivate;
            m_dailyChallengeViews[i].Claimed += OnClaim;
        }
        
        m_lootBoxRewardView.Initialize();

        m_updateTimeRemainingDelay = 60;
        // Starting the timer at the delay makes the first Update write the countdown at once
        // instead of a minute later.
        m_updateTimeRemainingTimer = m_updateTimeRemainingDelay;
        
        m_popupOriginPosition = m_popupContainer.anchoredPosition;
        // Places the popup one target-screen height below center, so the half-second tween slides
        // it up to its laid-out spot.
        m_popupContainer.anchoredPosition = new Vector2(0, -m_viewController.targetScreenSize.y);
        m_popupContainer.DOAnchorPos(m_popupOriginPosition, 0.5f);

        m_background.alpha = 0;
        m_background.DOFade(1, 0.25f);
        
        // Passing true shows an unclaimed box as unlocked without the unlock animation once every
        // challenge is claimed.
        refresh(true);

        m_exitButton.onClick.AddListener(OnExit);
    }

    public override void close()
    {
        // When the pause and main menu views exist, their daily challenge buttons recheck their
        // notification badges to reflect claims made here.
        var pauseView = m_viewController.getView<PauseScreen>(ViewDefinition.PAUSE_SCREEN);
        if (pauseView)
        {
            pauseView.m_dailyChallengeButtonBehaviour.CheckForNotification();
        }
        MainMenuScreen m_mainMenuScreen = m_viewController.getView<MainMenuScreen>(ViewDefinition.MAIN_MENU);
        if (m_mainMenuScreen)
        {
            m_mainMenuScreen.flashlightScreen.m_dailyChallengeButton.CheckForNotification();
        }
        m_exitButton.onClick.RemoveListener(OnExit);
        m_popupContainer.DOAnchorPos(new Vector2(0, -m_viewController.targetScreenSize.y), 0.75f).SetEase(Ease.InQuad);
        m_background.DOFade(0, 0.75f).OnComplete(() => { base.close(); });
    }

    public void Update()
    {
        m_updateTimeRemainingTimer += Time.deltaTime;
        if (m_updateTimeRemainingTimer >= m_updateTimeRemainingDelay)
        {
            m_updateTimeRemainingTimer = 0;
            
            // Subtracting now-minus-one-day from midnight today gives the time left until the next
            // midnight. At 18:30 that is 5 h 30 min, shown as 05:30 by formatting a DateTime built
            // from the span's ticks.
            DateTime yesterday = DateTime.Now.AddDays(-1);
            DateTime tomorrow = DateTime.Today;
            TimeSpan timeSpan = tomorrow-yesterday;
            m_timeRemainingLabel.text = String.Format(TIME_REMAINING_FORMAT, new DateTime(timeSpan.Ticks).ToString("HH:mm"));
        }

        if (backButtonPressed)
        {
            OnExit();
        }
    }

    /// <summary>
    /// When p_init is true, the views are reinitialized and their Rerolled and Claimed events
    /// subscribed again before each view takes the challenge at its index.
    /// </summary>
    public void reload(bool p_init)
    {
        PlayerData playerData = m_dataController.playerData;

        for (int i = 0; i < m_dailyChallengeViews.Count; i++)
        {
            if (p_init)
            {
                m_dailyChallengeViews[i].Initialize();
                m_dailyChallengeViews[i].Rerolled += OnRerollActivate;
                m_dailyChallengeViews[i].Claimed += OnClaim;
            }
            m_dailyChallengeViews[i].SetDailyChallenge(playerData.dailyChallengeData.currentChallenges[i]);
        }
        
        m_lootBox.SetLocked();
        refresh(true);
    }

    public void refresh(bool p_initialize)
    {
        PlayerData playerData = m_dataController.playerData;
        
        int numberOfChallengesLeft = 0;
        for (int i = 0; i < playerData.dailyChallengeData.currentChallenges.Count; i++)
        {
            if(!playerData.dailyChallengeData.currentChallenges[i].claimed)
                numberOfChallengesLeft++;
        }
        m_challengesRemainingLabel.text = String.Format("{0} CHALLENGES REMAINING", numberOfChallengesLeft);
        
        // The box changes only when no challenge is left unclaimed. A box already claimed shows as
        // claimed, the initializing pass shows it unlocked, and later passes, such as the one
        // after the last claim, play the unlock animation.
        if (numberOfChallengesLeft <= 0)
        {
            if (playerData.dailyChallengeData.lootBox.claimed)
            {
                m_lootBox.setToClaimed();
            }
            else if (p_initialize)
            {
                m_lootBox.setToUnlocked();
            }
            else
            {
                m_lootBox.animateUnlock();
            }
        }
    }

    private void OnExit()
    {
        closeAction();
        m_viewController.close(ViewDefinition.DAILY_CHALLENGE_POPUP);
    }

    private void OnRerollActivate(DailyChallengeView p_challengeView)
    {
        m_rerollPopup.setChallengeToReroll(p_challengeView);
        m_rerollPopup.open();
    }

    private void OnClaim(DailyChallengeView p_challengeView)
    {
        AudioController.Play("UI-ClaimReward");
        // The challenge is marked claimed before refresh, so it no longer counts as remaining.
        p_challengeView.challenge.claimed = true;
        p_challengeView.refresh();

        int soulReward = p_challengeView.challenge.GetSoulReward();
        int ectoplasmReward = p_challengeView.challenge.GetEctoplasmReward();
        PlayerData m_playerData = m_dataController.playerData;

        m_economyController.giveSoulCurrency(soulReward, "daily_challenge_reward");
        m_economyController.giveEcoplasmCurrency(ectoplasmReward, "daily_challenge_reward");

        var soulCounter = GameObject.FindObjectOfType<SoulCounterView>();
        var ectoplasmCounter = GameObject.FindObjectOfType<EctoplasmCounterView>();

        // Reward flows start from the amount labels in the view's second container and carry the
        // new balances.
        soulCounter.createRewardFlow(soulReward, m_playerData.souls, p_challengeView.m_challengeViewContainers[1].m_soulPrizeAmount.rectTransform);
        ectoplasmCounter.createRewardFlow(ectoplasmReward, m_playerData.ectoplasm, p_challengeView.m_challengeViewContainers[1].m_ectoplasmAmount.rectTransform);

        refresh(false);
        m_notificationController.setupNotifications();
        m_dataController.Save();
    }

    private void OnOpenLootBox()
    {
        StartCoroutine(openLootBoxAnimation());
    }

    private void OnExitCharmReward()
    {
        m_lootBoxRewardView.Collected -= OnExitCharmReward;
        StartCoroutine(closeCharmRewardView());
    }

    /// <summary>
    /// The box is marked claimed and saved before any animation, so the claim is stored even if the
    /// sequence is cut short. The exit button stays hidden until the reward is collected.
    /// </summary>
    private IEnumerator openLootBoxAnimation()
    {
        m_exitButton.gameObject.SetActive(false);
        PlayerData playerData = m_dataController.playerData;
        playerData.dailyChallengeData.lootBox.claimed = true;
        m_dataController.Save();

        // The drop is picked using the game's percentage bonus and shown as the matching charm
        // state.
        DropItemCharm drop = m_dataController.playerData.dropTables.GetGenericGiftDrop(m_gameController.GetPercentageBonus());
        CharmState charmState = m_dataController.playerData.charmData.GetCharmState(drop.id);
        m_lootBoxRewardView.setupCharmReward(charmState, true);
        
        m_challengeViewLayout.blocksRaycasts = false;
        m_challengeViewLayout.interactable = false;
        m_challengeViewLayout.DOFade(0, 0.5f);
        
        yield return new WaitForSeconds(0.5f);
        Vector2 lootBoxPos = new Vector2(0, -13.5f);
        m_lootBox.rect.DOAnchorPos(lootBoxPos, 0.5f);
        
        yield return new WaitForSeconds(0.5f);
        // Collected is subscribed only after the half-second fade and the half-second box move;
        // OnExitCharmReward then unsubscribes it, so one collection closes the view once.
        m_lootBoxRewardView.Collected += OnExitCharmReward;

        CanvasGroup lootBoxCanvasGroup = m_lootBoxRewardView.GetComponent<CanvasGroup>();
        lootBoxCanvasGroup.alpha = 1;
        lootBoxCanvasGroup.interactable = true;
        lootBoxCanvasGroup.blocksRaycasts = true;
    }

    private IEnumerator closeCharmRewardView()
    {
        // The list is reset while the screen is white: fade to full white over half a second, swap
        // the views, then fade back out.
        m_effectsController.ScreenFade(Color.white, 1f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        
        m_exitButton.gameObject.SetActive(true);
        CanvasGroup lootBoxCanvasGroup = m_lootBoxRewardView.GetComponent<CanvasGroup>();
        lootBoxCanvasGroup.alpha = 0;
        lootBoxCanvasGroup.interactable = false;
        lootBoxCanvasGroup.blocksRaycasts = false;

        m_lootBox.rect.anchoredPosition = m_lootboxViewOrigin;
        m_lootBox.setToClaimed();
        
        m_challengeViewLayout.alpha = 1;
        m_challengeViewLayout.blocksRaycasts = true;
        m_challengeViewLayout.interactable = true;
        
        m_lootBox.setLoopBoxGroupAlpha(1);
        
        m_rewardView.alpha = 0;
        m_rewardView.blocksRaycasts = false;
        m_rewardView.interactable = false;
        // With the box claimed, refresh updates the label and keeps the claimed look.
        refresh(false);

        m_effectsController.ScreenFade(Color.white, 0, 0.5f);
    }
}
