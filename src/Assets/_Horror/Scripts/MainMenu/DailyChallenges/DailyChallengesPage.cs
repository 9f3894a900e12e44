/*
 * Drives the daily challenges journal page. OpenPage makes sure at least three challenges exist,
 * binds each child view to the challenge at the same index and wires reroll, claim and loot box
 * events. Refresh counts unclaimed challenges and moves the loot box to claimed, unlocked or an
 * unlock animation once all are claimed. Claiming grants soul and ectoplasm currency and saves.
 * Opening the loot box marks it claimed, saves, shows a reward screen and waits in a coroutine for
 * that screen's close callback. Update rewrites the time-until-midnight label once every 60
 * seconds.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyChallengesPage : JournalPage
{
    public TextMeshProUGUI m_timeRemainingLabel;

    public TextMeshProUGUI m_challengesRemainingLabel;

    public DailyChallengeLootBox m_lootBox;

    public RerollChallengePopup m_rerollPopup;

    public CanvasGroup m_challengeViewLayout;

    public const string TIME_REMAINING_FORMAT = "<color=#EEE287FF>TIME REMAINING:</color> {0}";

    [NonSerialized]
    public List<DailyChallengeView> m_dailyChallengeViews;

    private float m_updateTimeRemainingDelay;

    private float m_updateTimeRemainingTimer;

    private Vector2 m_lootboxViewOrigin;

    private bool openingGift;

    private LootBoxRewardScreen rewardScreen;

    public override void OpenPage()
    {
        base.OpenPage();
        PlayerData playerData = m_dataController.playerData;
        // Views are matched to challenges by index below, so the player needs at least as many
        // current challenges as there are views.
        m_dailyChallengeViews = m_challengeViewLayout.GetComponentsInChildren<DailyChallengeView>().ToList();
        
        // With fewer than three challenges, a fresh set is loaded, today's date is stamped in
        // ticks and the data is saved before the views read it.
        if (m_dataController.playerData.dailyChallengeData.currentChallenges.Count < 3)
        {
            m_dailyChallengeController.reloadDailyChallenges();
            m_dataController.playerData.dailyChallengeData.lastLoadedDailyChallenge = DateTime.Today.Ticks;
            m_dataController.Save();
        }

        m_lootBox.Initialize();
        m_lootBox.SetLocked();
        // The handler is removed before being added, so reopening the page leaves one subscription
        // rather than one per open.
        m_lootBox.openAction -= new Action(this.OnOpenLootBox);
        m_lootBox.openAction += new Action(this.OnOpenLootBox);
        m_lootboxViewOrigin = m_lootBox.rect.anchoredPosition;
        m_rerollPopup.Initialize();
        m_rerollPopup.gameObject.SetActive(false);
        for (int i = 0; i < m_dailyChallengeViews.Count; i++)
        {
            m_dailyChallengeViews[i].Initialize();
            m_dailyChallengeViews[i].SetDailyChallenge(playerData.dailyChallengeData.currentChallenges[i]);
            // Unsubscribing first keeps repeated OpenPage calls from firing reroll or claim more
            // than once.
            m_dailyChallengeViews[i].Rerolled -= new Action<DailyChallengeView>(OnRerollActivate);
            m_dailyChallengeViews[i].Claimed -= OnClaim;
            m_dailyChallengeViews[i].Rerolled += new Action<DailyChallengeView>(OnRerollActivate);
            m_dailyChallengeViews[i].Claimed += OnClaim;
        }

        // The timer starts at the delay, so the first Update writes the label at once and later
        // writes follow every 60 seconds.
        m_updateTimeRemainingDelay = 60f;
        m_updateTimeRemainingTimer = m_updateTimeRemainingDelay;
        Refresh(true);
    }

    public override void ClosePage()
    {
        base.ClosePage();
    }

    public void Update()
    {
        m_updateTimeRemainingTimer += Time.deltaTime;
        if (m_updateTimeRemainingTimer >= m_updateTimeRemainingDelay)
        {
            m_updateTimeRemainingTimer = 0f;
            DateTime now = DateTime.Now;
            // Today's midnight minus (now - 1 day) is the time left until the next midnight; at
            // 22:30 this is 01:30.
            now = now.AddDays(-1.0);
            DateTime today = DateTime.Today;
            TimeSpan timeSpan = today - now;
            // The span is under a day, so turning its ticks into a DateTime and formatting HH:mm
            // prints it as hours and minutes.
            m_timeRemainingLabel.text = string.Format(TIME_REMAINING_FORMAT, new DateTime(timeSpan.Ticks).ToString("HH:mm"));
        }
    }

    /// <summary>
    /// With p_init true the views are initialized and subscribed again; either way each view is
    /// rebound to its challenge and the loot box relocks before a full refresh.
    /// </summary>
    public void Reload(bool p_init)
    {
        PlayerData playerData = m_dataController.playerData;
        for (int i = 0; i < m_dailyChallengeViews.Count; i++)
        {
            if (p_init)
            {
                m_dailyChallengeViews[i].Initialize();
                m_dailyChallengeViews[i].Rerolled += new Action<DailyChallengeView>(OnRerollActivate);
                m_dailyChallengeViews[i].Claimed += OnClaim;
            }
            m_dailyChallengeViews[i].SetDailyChallenge(playerData.dailyChallengeData.currentChallenges[i]);
        }
        m_lootBox.SetLocked();
        Refresh(true);
    }

    /// <summary>
    /// p_initialize picks between setting the loot box straight to unlocked and animating the
    /// unlock; a claimed loot box always shows as claimed. While any challenge is unclaimed the
    /// loot box is left in its current state.
    /// </summary>
    public void Refresh(bool p_initialize)
    {
        PlayerData playerData = m_dataController.playerData;
        int num = 0;
        for (int i = 0; i < playerData.dailyChallengeData.currentChallenges.Count; i++)
        {
            if (!playerData.dailyChallengeData.currentChallenges[i].claimed)
            {
                num++;
            }
        }
        m_challengesRemainingLabel.text = string.Format("{0} CHALLENGES REMAINING", num);
        if (num <= 0)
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

    private void OnRerollActivate(DailyChallengeView p_challengeView)
    {
        m_rerollPopup.setChallengeToReroll(p_challengeView);
        m_rerollPopup.open(true);
    }

    private void OnClaim(DailyChallengeView p_challengeView)
    {
        AudioController.Play("UI-ClaimReward");
        // The claimed flag is set before refresh so the view redraws as claimed, and before
        // Refresh below so the count drops.
        p_challengeView.challenge.claimed = true;
        p_challengeView.refresh();
        int soulReward = p_challengeView.challenge.GetSoulReward();
        int ectoplasmReward = p_challengeView.challenge.GetEctoplasmReward();
        PlayerData playerData = m_dataController.playerData;
        m_economyController.giveSoulCurrency(soulReward, "daily_challenge_reward");
        m_economyController.giveEcoplasmCurrency(ectoplasmReward, "daily_challenge_reward");
        Debug.LogFormat("claimed challenge: souls = {0} ecto = {1}", soulReward, ectoplasmReward);
        SoulCounterView soulCounterView = UnityEngine.Object.FindObjectOfType<SoulCounterView>();
        EctoplasmCounterView ectoCounterView = UnityEngine.Object.FindObjectOfType<EctoplasmCounterView>();
        // Each reward flow starts at the prize labels in the view's second container and ends at
        // the matching counter, using the new totals.
        soulCounterView.createRewardFlow(
            soulReward, 
            playerData.souls, 
            p_challengeView.m_challengeViewContainers[1].m_soulPrizeAmount.rectTransform, 
            true
        );
        ectoCounterView.createRewardFlow(
            ectoplasmReward, 
            playerData.ectoplasm, 
            p_challengeView.m_challengeViewContainers[1].m_ectoplasmAmount.rectTransform, 
            true
        );

        // Passing false makes the loot box animate its unlock when this claim was the last one.
        Refresh(false);
        notificationController.setupNotifications();
        // Saving last stores the claimed flag together with the granted currencies.
        m_dataController.Save();
    }

    private void OnOpenLootBox()
    {
        StartCoroutine(OpenLootBox());
    }
    private void OnClosedLootBox()
    {
        openingGift = false;
        m_lootBox.setToClaimed();
        m_lootBox.setLoopBoxGroupAlpha(1f);
        Refresh(false);
        m_effectsController.ScreenFade(Color.white, 0.0f, 0.5f);
    }

    /// <summary>
    /// The claimed flag is saved before any reward appears, so the loot box counts as claimed even
    /// if the screen is not closed.
    /// </summary>
    private IEnumerator OpenLootBox()
    {
        m_rerollPopup.setChallengeToReroll(null);
        var playerData = m_dataController.playerData;
        playerData.dailyChallengeData.lootBox.claimed = true;
        m_dataController.Save();

        openingGift = true;
        // A charm comes from the generic gift table with the game's percentage bonus, and its
        // state is handed to the reward screen.
        DropItemCharm drop = m_dataController.playerData.dropTables.GetGenericGiftDrop(m_gameController.GetPercentageBonus());
        CharmState charmState = m_dataController.playerData.charmData.GetCharmState(drop.id);
        rewardScreen = m_viewController.open<LootBoxRewardScreen>(ViewDefinition.LOOT_BOX_REWARDS_SCREEN);
        rewardScreen.closeComplete += new Action(OnClosedLootBox);
        rewardScreen.setupCharmReward(charmState, LootBoxRewardScreen.LootBoxType.NORMAL);
        // The loop ends when the reward screen's close callback clears openingGift, and only then
        // is the screen closed.
        while (openingGift)
        {
            yield return null;
        }
        m_viewController.close(ViewDefinition.LOOT_BOX_REWARDS_SCREEN);
        yield break;
    }
}
