/*
 * Drives the main menu header, which shows either the heart display or the experience bar. The
 * swap button slides one out and the other in. open wires the store and swap buttons, starts with
 * hearts visible and builds the health data. Health comes from the player's base hearts plus the
 * heart modifiers of the charms on the current flashlight. hide and show only change the whole
 * HUD's alpha. close unhooks the buttons that open hooked, and refresh rebuilds the health
 * display.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MainMenuHud : CnCView
{
    #region prefab variables
    public CanvasGroup m_canvasGroup;
    public HeartContainer m_heartContainer;
    public ExperienceBarMain m_xpBar;
    public SoulCounterView m_soulCounterView;
    public EctoplasmCounterView m_ectoplasmCounterView;
    public HeartPieceContainerEffects m_heartPieceContainerEffects;
    public Button m_storeButton;
    public CanvasGroup m_heartPieceEffects;
    public CanvasGroup m_heartCanvas;
    public CanvasGroup m_xpCanvas;
    public Button m_swapXPHeartButton;
    public RectTransform m_header;
    #endregion prefab variables

    #region debug variables
    [Header("Debug")]
    public int m_addHeartsAmount;
    public int m_addSoulHeartsAmount;
    public int m_damageAmount;
    #endregion debug variables

    #region private variables
    /// <summary>
    /// Tracks which panel is showing; swapXPHeart flips it and uses the new value to pick the slide
    /// direction.
    /// </summary>
    private bool m_heartsVisible;
    #endregion private variables

    #region public variables
    /// <summary>
    /// Rebuilt by every call to initializeHeartContainers; health values are in quarter-heart
    /// units, four per heart.
    /// </summary>
    public HealthData m_healthData;
    #endregion public variables

    public override void open()
    {
        // On that device flag the HUD's top offset is set to -14, pushing the content down from
        // the top edge.
        if (m_iPhoneX)
        {
            RectTransform thisRect = transform as RectTransform;
            thisRect.offsetMax = new Vector2(thisRect.offsetMax.x, -14f);
        }
        m_xpBar.Initialize();
        m_heartPieceContainerEffects.Initialize();
        m_storeButton.onClick.AddListener(showStore);
        m_swapXPHeartButton.onClick.AddListener(swapXPHeart);
        m_heartsVisible = true;
        m_heartCanvas.alpha = 1;
        m_heartPieceEffects.alpha = 1;
        m_xpCanvas.alpha = 0;
        initializeHeartContainers();
    }

    public override void close()
    {
        m_storeButton.onClick.RemoveListener(showStore);
        m_swapXPHeartButton.onClick.RemoveListener(swapXPHeart);
        base.close();
    }

    public void hide()
    {
        m_canvasGroup.alpha = 0;
    }

    public void show()
    {
        m_canvasGroup.alpha = 1;
    }

    private void showStore()
    {
        // If the purchase screen is already open this does nothing; otherwise the request goes
        // through the main menu's flashlight screen.
        if (m_viewController.getView<IAPScreen>(ViewDefinition.IAP_SCREEN))
            return;
        MainMenuScreen screen = m_viewController.getView<MainMenuScreen>(ViewDefinition.MAIN_MENU);
        if (screen)
            screen.flashlightScreen.OnStorePressed();
    }

    private void swapXPHeart()
    {
        AudioController.Play("UI-ClickDrop");

        // The button stays disabled until the incoming panel's tween ends, 0.25 s delay plus 0.5
        // s, so a swap cannot start mid-animation.
        m_swapXPHeartButton.interactable = false;
        m_heartsVisible = !m_heartsVisible;
        if (m_heartsVisible)
        {
            // The outgoing panel slides left, then is hidden and put back at the origin so it is
            // ready for the next swap. The incoming panel starts one width to the left and slides
            // to 0.
            m_xpCanvas.getRect().DOAnchorPosX(-m_xpCanvas.getRect().sizeDelta.y, 0.5f).SetEase(Ease.InBack).OnComplete(() => {
                m_xpCanvas.alpha = 0;
                m_xpCanvas.getRect().anchoredPosition = Vector2.zero;
            });
            m_heartPieceEffects.DOFade(1, 0.5f);
            m_heartCanvas.getRect().anchoredPosition = new Vector2(-m_heartCanvas.getRect().sizeDelta.x, 0.0f);
            m_heartCanvas.alpha = 1;
            m_heartCanvas.getRect().DOAnchorPosX(0, 0.5f).SetDelay(0.25f).SetEase(Ease.OutBack).OnComplete(()=> {
                m_swapXPHeartButton.interactable = true;
            });
        }
        else
        {
            m_heartCanvas.getRect().DOAnchorPosX(-m_heartCanvas.getRect().sizeDelta.y, 0.5f).SetEase(Ease.InBack).OnComplete(() => {
                m_heartCanvas.alpha = 0;
                m_heartCanvas.getRect().anchoredPosition = Vector2.zero;
            });
            m_heartPieceEffects.DOFade(0, 0.5f);
            m_xpCanvas.getRect().anchoredPosition = new Vector2(-m_xpCanvas.getRect().sizeDelta.x, 0.0f);
            m_xpCanvas.alpha = 1;
            m_xpCanvas.getRect().DOAnchorPosX(0, 0.5f).SetDelay(0.25f).SetEase(Ease.OutBack).OnComplete(() => {
                m_swapXPHeartButton.interactable = true;
            });
        }
    }

    private void initializeHeartContainers()
    {
        PlayerData playerData = m_dataController.playerData;

        int modifyHearts = 0;
        int modifySoulHearts = 0;

        FlashlightState flashlightState = playerData.GetFlashlightState(playerData.currentFlashlight);
        // Adds up heart and soul heart modifiers from each charm's upgrade data at its level. A
        // charm id with no state ends the method at once, leaving m_healthData and the heart
        // display as they were.
        for (int i = 0; i < flashlightState.charms.Count; i++)
        {
            string charmId = flashlightState.charms[i];
            CharmState state = playerData.charmData.GetCharmState(charmId);

            if (state == null)
                return;

            GameDataEditor.GDECharmUpgradesData charmUpgradeData = CharmUtils.getCharmUpgradeData(state.id, state.level);

            modifyHearts += charmUpgradeData.heartsModifier;
            modifySoulHearts += charmUpgradeData.soulHeartModifier;
        }

        m_healthData = new HealthData();
        // Example: 3 base hearts and a +1 charm modifier give (3 + 1) * 4 = 16 max health. The HUD
        // always starts at full health.
        m_healthData.maxHealth = (playerData.heartData.hearts + modifyHearts) * 4;
        m_healthData.currentHealth = m_healthData.maxHealth;
        m_healthData.currentArmor = (playerData.heartData.soulHearts + modifySoulHearts) * 4;

        m_heartContainer.updateHealth(m_healthData);
    }

    public void refresh()
    {
        initializeHeartContainers();
    }
}
