/*
 * Shows a login reward popup with three reward slots and handles claiming the current one. open
 * fills each slot from the player's login bonus data, moves the cursor to the current slot and
 * animates the popup in. It enables the collect button only after that animation ends. OnCollect
 * grants the reward, either as currency or through the loot box screen. It then marks the slot
 * claimed, advances the index through 0, 1, 2 and saves. close fades and shrinks the popup, then
 * destroys it after the same half second.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LoginBonusPopup : CnCView
{
    #region prefab variables
    public RectTransform m_rewardCursor;
    public RectTransform m_loginRewardLayout;
    public RectTransform m_popupContainer;
    public CanvasGroup m_background;
    public Button m_collectButton;
    #endregion prefab variables

    #region private variables
    private LootBoxRewardScreen lootBoxRewardScreen;
    #endregion private variables

    public override void open()
    {
        LoginBonusData data = m_dataController.playerData.loginBonusData;

        // Child i of the layout is paired with loginRewards[i], so the layout needs at least as
        // many entries in loginRewards as it has children. Slots before rewardBonusIndex get the
        // first status argument true, and each slot is given its 1-based number.
        for (int i = 0; i < m_loginRewardLayout.childCount; i++)
        {
            LoginBonusRewardItem rewardItem = m_loginRewardLayout.GetChild(i).GetComponent<LoginBonusRewardItem>();
            rewardItem.Initialize();
            rewardItem.setStatus(i < data.rewardBonusIndex, i + 1);
            rewardItem.setRewardState(data.loginRewards[i]);
        }

        //Move the cursor

        float cursorYPos = 0;

        // Index 0 puts the cursor at y 32 and index 1 at -2. Any higher index puts it at -38, so
        // only the first three slots have distinct cursor positions.
        if (data.rewardBonusIndex == 0)
            cursorYPos = 32;
        else if (data.rewardBonusIndex == 1)
            cursorYPos = -2;
        else
            cursorYPos = -38;

        m_rewardCursor.anchoredPosition = new Vector2(m_rewardCursor.anchoredPosition.x, cursorYPos);

        // Scale in the popup
        m_popupContainer.localScale = Vector3.zero;
        // The collect listener is attached only after the one-second elastic scale finishes, so
        // taps during the intro do nothing.
        m_popupContainer.DOScale(1, 1).SetEase(Ease.OutElastic).OnComplete(() =>
        {
            m_collectButton.onClick.AddListener(OnCollect);
        });

        // Fade in the background 
        m_background.alpha = 0;
        m_background.DOFade(1, .5f);
    }

    public override void close()
    {
        // Fade out the background 
        m_background.DOFade(0, .5f);
        m_background.interactable = false;
        m_background.blocksRaycasts = false;
        // Scale out the popup
        m_popupContainer.DOScale(0, 0.5f).SetEase(Ease.InBack);

        // The destroy is delayed 0.5 s to match the fade and scale-out tweens, so the object stays
        // alive until they finish.
        DOVirtual.DelayedCall(0.5f, () =>
        {
            Destroy(gameObject);
        });

    }

    private void OnCollect()
    {
        // Removing the listener first means a second tap cannot grant the reward again while the
        // popup closes.
        m_collectButton.onClick.RemoveListener(OnCollect);

        LoginBonusData data = m_dataController.playerData.loginBonusData;

        // The slot is found by the same index used in open, so its loginBonus describes the reward
        // being claimed now.
        LoginBonusRewardItem rewardItem = m_loginRewardLayout.GetChild(data.rewardBonusIndex).GetComponent<LoginBonusRewardItem>();
        GameDataEditor.GDELoginBonusRewardData reward = rewardItem.loginBonus;

        // Soul and ectoplasm rewards close the popup at once. Any other reward opens the loot box
        // screen, and the popup closes later in OnCollectLootBox.
        if (reward.soulReward > 0)
        {
            m_economyController.giveSoulCurrency(reward.soulReward, "login_bonus");
            SoulCounterView counter = FindObjectOfType<SoulCounterView>();
            counter.createRewardFlow(reward.soulReward, m_dataController.playerData.souls, rewardItem.rect, true);
            m_viewController.close(ViewDefinition.LOGIN_BONUS_POPUP);
        }
        else if (reward.ectoplasmReward > 0)
        {
            m_economyController.giveEcoplasmCurrency(reward.ectoplasmReward, "login_bonus");
            EctoplasmCounterView counter = FindObjectOfType<EctoplasmCounterView>();
            counter.createRewardFlow(reward.ectoplasmReward, m_dataController.playerData.ectoplasm, rewardItem.rect, true);
            m_viewController.close(ViewDefinition.LOGIN_BONUS_POPUP);
        }
        else
        {
            DropItemCharm dropItemCharm = m_dataController.playerData.dropTables.GetGenericGiftDrop(0f);
            CharmState charmState = m_dataController.playerData.charmData.GetCharmState(dropItemCharm.id);
            lootBoxRewardScreen = m_viewController.open<LootBoxRewardScreen>(ViewDefinition.LOOT_BOX_REWARDS_SCREEN);
            lootBoxRewardScreen.closeComplete += OnCollectLootBox;
            lootBoxRewardScreen.setupCharmReward(charmState);
        }

        // These updates run after every branch, including the loot box one, so the claim is
        // recorded and saved before the charm screen is dismissed. Example: claiming at index 2
        // raises it to 3, which wraps back to 0.
        data.loginRewards[data.rewardBonusIndex].claimed = true;
        data.lastRewardClaimTime = DateTime.Today.Ticks;
        data.rewardBonusIndex++;
        if (data.rewardBonusIndex > 2)
        {
            data.rewardBonusIndex = 0;
        }

        m_dataController.Save();
    }

    private void OnCollectLootBox()
    {
        m_viewController.close(ViewDefinition.LOOT_BOX_REWARDS_SCREEN);
        m_viewController.close(ViewDefinition.LOGIN_BONUS_POPUP);
    }
}
