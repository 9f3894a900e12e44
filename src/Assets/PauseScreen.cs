/*
 * Runs the in-game pause view. On open it fills the header health, up to two pages of treasure
 * icons, the current flashlight and its charms, and a set of paged stat panels, then slides those
 * pieces onto screen and wires the main buttons only after the entry animation. Picking a
 * treasure, charm or the flashlight moves a pulsing bracket onto it and writes its text into the
 * info label. The selected page index lives in player data, not on this view. Play, settings and a
 * confirmed exit are handed outward through events for other code to act on.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PauseScreen : CnCView
{
    [Header("Header")]
    public HeartContainer m_heartContainer;

    [Space]
    [Header("Body")]
    public TextMeshProUGUI m_infoLabel;
    public RectTransform m_treasureIconLayout;                  // Layout Group containing all the treasure icon
    public RectTransform m_treasureSelectBracket;               // Arrow icon indicating selected treasure icon
    public RectTransform m_charmIconLayout;                     // Layout Group containing all charm icon
    public RectTransform m_charmSelectBracket;                  // Arrow icon indicating selected charm icon
    public RectTransform m_header;
    /// <summary>
    /// Only one of these is active at a time; setPage picks it by the index stored in player
    /// pause-screen data.
    /// </summary>
    public List<GameObject> m_pages;
    public Button m_nextPageButton;
    public Button m_previousPageButton;
    public Button m_nextTreasuresButton;
    public Button m_previousTreasuresButton;

    [Space]
    [Header("Flashlight")]
    public Image m_flashlightIcon;
    public Button m_flashlightButton;

    [Space]
    [Header("Transition")]
    public UIBackground m_background;
    public Image m_pauseHeader;
    public CanvasGroup m_bodyCanvasGroup;
    public RectTransform m_infoPanel;
    public RectTransform m_molliRect;
    public RectTransform m_rightButtonGroup;
    public RectTransform m_leftButtonGroup;

    [Space]
    [Header("Buttons")]
    public Button m_headerPlayButton;
    public Button m_playButton;
    public Button m_settingsButton;
    public Button m_dailyChallengeButton;
    public DailyChallengeButton m_dailyChallengeButtonBehaviour;
    public Button m_exitButton;

    [Space]
    [Header("iPhoneX")]
    public RectTransform footer;

    /// <summary>
    /// Each event starts with an empty handler, so invoking it with no subscribers does not throw a
    /// NullReferenceException.
    /// </summary>
    public event Action playAction = () => { };
    public event Action settingsAction = () => { };
    public event Action restartAction = () => { };
    public event Action exitAction = () => { };

    // Active flashlight
    private FlashlightState m_currentFlashlightState;
    /// <summary>
    /// Set by initFlashlightDisplay together with m_currentFlashlightState; open calls that before
    /// initCharmDisplay, which reads the state's charm list.
    /// </summary>
    private GameDataEditor.GDEFlashlightData m_currentFlashlightData;
    /// <summary>
    /// Held so that a new pulse can kill the running one before starting, instead of stacking
    /// looping tweens on the same bracket.
    /// </summary>
    private Tweener m_treasureBracketAnimation = null;
    private Tweener m_charmBracketAnimation = null;

    /// <summary>
    /// 0 shows equipped treasures 0 to 4; 1 shows treasures from index 5 onward in the same five
    /// slots.
    /// </summary>
    private int currentTreasurePage = 0;
    private int m_currentPage = 0;

    // Last selected treasure view
    private UITreasureDisplay m_lastTreasureDisplay = null;
    private CharmView m_lastCharmView = null;

    public override void initialize(ApplicationController p_controller)
    {
        base.initialize(p_controller);
        m_dailyChallengeButtonBehaviour.Initialize();
    }

    private void openDailyChallenges()
    {
        m_viewController.open<Journal>(ViewDefinition.JOURNAL);
    }

    public override void open()
    {
        // When the base view flags an iPhone X layout, the header, info panel, footer, body and
        // Molli rect are pushed into adjusted positions before the entry animation records them as
        // targets.
        if (m_iPhoneX)
        {
            m_header.offsetMax = new Vector2(m_header.offsetMax.x, -14f);
            m_infoPanel.anchoredPosition = new Vector2(0f, -20f);
            m_infoPanel.sizeDelta = new Vector2(m_infoPanel.sizeDelta.x, 72f);
            footer.anchoredPosition += Vector2.up * 10f;
            TomUtils.SetBottom(m_bodyCanvasGroup.getRect(), 64f + 10f);
            m_molliRect.anchoredPosition = new Vector2(-1f, 50f);
        }

        // Init Heart Maximum Health
        Player player = m_gameController.player;
        m_heartContainer.setHealth(player.health);

        m_effectsController.StopAllScreenEffects();

        // Init Treasures;
        currentTreasurePage = 0;
        // Passing false resets the icons without auto-selecting one, since setPage decides the
        // selection later in open.
        initTreasureDisplay(false);

        // Init Flashlight info
        initFlashlightDisplay();

        // Init Charms info
        initCharmDisplay();

        // Init Labels
        m_infoLabel.text = "<color=#8dcbe7>Select an icon to view details.";

        // Every page holding a StatsContainer is initialized and reports stat picks to
        // OnStatSelected, which writes the stat description into the info label.
        for (int i = 0; i < m_pages.Count; i++)
        {
            StatsContainer statsContainer = m_pages[i].GetComponentInChildren<StatsContainer>();
            if (statsContainer)
            {
                statsContainer.Initialize();
                statsContainer.Selected += OnStatSelected;
            }
        }

        // Runs after treasures, flashlight and charms are set up, because it may re-select one of
        // them to fill the info label.
        setPage();

        // Removing before adding keeps repeated opens from attaching the same handler twice;
        // removing a listener that isn't attached has no effect.
        m_nextPageButton.onClick.RemoveListener(nextPage);
        m_previousPageButton.onClick.RemoveListener(previousPage);
        m_nextPageButton.onClick.AddListener(nextPage);
        m_previousPageButton.onClick.AddListener(previousPage);
        transitionIn();
    }

    /// <summary>
    /// Hides all pages, shows the stored one and shows each arrow only where a neighbour exists:
    /// with three pages, index 0 hides previous and index 2 hides next. A page without a
    /// StatsContainer re-selects the last treasure, else the last charm, else the flashlight; a
    /// stats page re-selects its last stat.
    /// </summary>
    private void setPage()
    {
        for (int i = 0; i < m_pages.Count; i++)
        {
            m_pages[i].SetActive(false);
        }
        // The index is not clamped here; it stays in range only because the arrows are hidden at
        // either end.
        m_currentPage = m_dataController.playerData.pauseScreenData.currentPage;
        m_pages[m_currentPage].SetActive(true);

        if (m_currentPage >= m_pages.Count - 1)
        {
            m_nextPageButton.SetActive(false);
        }
        else
        {
            m_nextPageButton.SetActive(true);
        }

        if (m_currentPage < 1)
        {
            m_previousPageButton.SetActive(false);
        }
        else
        {
            m_previousPageButton.SetActive(true);
        }

        StatsContainer statsContainer = m_pages[m_currentPage].GetComponentInChildren<StatsContainer>();
        if (statsContainer == null)
        {
            if (m_lastTreasureDisplay)
            {
                OnTreasureSelected(m_lastTreasureDisplay);
            }
            else if (m_lastCharmView)
            {
                OnCharmSelected(m_lastCharmView);
            }
            else
            {
                OnFlashlightSelected();
            }
        }
        else
        {
            statsContainer.m_lastStat.select();
        }
    }

    /// <summary>
    /// Both page buttons play the same sound, change the stored index by one and rebuild through
    /// setPage.
    /// </summary>
    private void nextPage()
    {
        AudioController.Play("UI-SelectLockedItem");
        m_dataController.playerData.pauseScreenData.currentPage++;
        setPage();
    }

    private void previousPage()
    {
        AudioController.Play("UI-SelectLockedItem");
        m_dataController.playerData.pauseScreenData.currentPage--;
        setPage();
    }

    private void OnStatSelected(StatContainer p_statContainer)
    {
        m_infoLabel.text = p_statContainer.description;
    }

    public override void close()
    {
        removeListeners();
        base.close();
    }

    /// <summary>
    /// Clears every icon slot and unsubscribes it first, so a slot never fires OnTreasureSelected
    /// twice. With 7 treasures, page 0 uses offset 0 and count 5 and fills slots 0 to 4; page 1
    /// uses offset 5 and count 7 and fills slots 0 and 1. With 3 treasures, the inner check stops
    /// after three slots.
    /// </summary>
    private void initTreasureDisplay(bool switchingPages)
    {
        // Disable previous treasure displays
        for (int i = 0; i < m_treasureIconLayout.childCount; i++)
        {
            UITreasureDisplay treasureDisplay = m_treasureIconLayout.GetChild(i).GetComponent<UITreasureDisplay>();
            treasureDisplay.disable();
            treasureDisplay.selectAction -= OnTreasureSelected;
        }
        
        GameState gameState = m_gameController.gameState;
        int offset = currentTreasurePage > 0 ? 5 : 0;
        int count = currentTreasurePage > 0 ? gameState.equipedTreasures.Count : 5;
        int uiTreasureIndex = 0;
        for (int i = offset; i < count; i++)
        {
            if (i < gameState.equipedTreasures.Count)
            {
                UITreasureDisplay treasureDisplay = m_treasureIconLayout.GetChild(uiTreasureIndex).GetComponent<UITreasureDisplay>();
                treasureDisplay.init(gameState.equipedTreasures[i]);
                treasureDisplay.selectAction += OnTreasureSelected;
                uiTreasureIndex++;
            }
        }

        // The arrows appear only when more than five treasures are equipped: next on page 0,
        // previous on page 1.
        if (gameState.equipedTreasures.Count <= 5)
        {
            m_nextTreasuresButton.SetActive(false);
            m_previousTreasuresButton.SetActive(false);
        }
        else
        {
            if (currentTreasurePage == 0)
            {
                m_nextTreasuresButton.SetActive(true);
                m_previousTreasuresButton.SetActive(false);
            }
            else
            {
                m_nextTreasuresButton.SetActive(false);
                m_previousTreasuresButton.SetActive(true);
            }
        }

        // On a page switch with a treasure selected, the first slot is selected so that the
        // bracket and text match an icon that is on screen.
        m_treasureSelectBracket.gameObject.SetActive(false);
        if (switchingPages && m_lastTreasureDisplay && !m_lastCharmView)
        {
            UITreasureDisplay display = m_treasureIconLayout.GetChild(0).GetComponent<UITreasureDisplay>();
            OnTreasureSelected(display);
        }
    }

    /// <summary>
    /// Charm slots start at layout child 1, so child 0 is not used by this loop; the layout needs
    /// at least one more child than the flashlight has charms.
    /// </summary>
    private void initCharmDisplay()
    {
        for (int i = 0; i < m_currentFlashlightState.charms.Count; i++)
        {
            CharmView charmView = m_charmIconLayout.GetChild(i + 1).GetComponent<CharmView>();
            charmView.Initialize();
            charmView.setCharm(new GameDataEditor.GDECharmData(m_currentFlashlightState.charms[i]));
            charmView.selectedCharm += OnCharmSelected;
            charmView.m_icon.enabled = true;
        }
        m_charmSelectBracket.gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds flashlight data from the game state's current flashlight, then looks up that
    /// flashlight's saved state by key in player data; the charms come from this state. The icon
    /// name is the sprite path with "-icon" appended.
    /// </summary>
    private void initFlashlightDisplay()
    {
        GameState gameState = m_gameController.gameState;

        m_currentFlashlightData = new GameDataEditor.GDEFlashlightData(gameState.currentFlashlight);
        m_currentFlashlightState = m_dataController.playerData.GetFlashlightState(m_currentFlashlightData.Key);

        m_flashlightIcon.sprite = ResourceManager.GetIcon(string.Format("{0}-icon", m_currentFlashlightData.spritePath));
        m_flashlightButton.onClick.AddListener(OnFlashlightSelected);
    }

    // Transition methods

    private void transitionIn()
    {
        // Each group is moved off screen and then tweened back to the position it had, over 1s
        // with OutBack easing. Molli drops below by its own height, and the right and left groups
        // move out by their widths. The body fades in over 0.5s after 0.8s.
        m_background.fade(0f, 1f, 1f);

        // Init start position of bodies off screen, then animate them on.
        Vector3 startPosition = m_molliRect.anchoredPosition;
        m_molliRect.anchoredPosition = new Vector2(startPosition.x, -m_molliRect.sizeDelta.y);
        m_molliRect.DOAnchorPos(startPosition, 1f).SetEase(Ease.OutBack);

        Vector3 rightGroupStartPosition = m_rightButtonGroup.anchoredPosition;
        m_rightButtonGroup.anchoredPosition = new Vector2(m_rightButtonGroup.sizeDelta.x, rightGroupStartPosition.y);
        m_rightButtonGroup.DOAnchorPos(rightGroupStartPosition, 1f).SetEase(Ease.OutBack);

        Vector3 leftGroupPosition = m_leftButtonGroup.anchoredPosition;
        m_leftButtonGroup.anchoredPosition = new Vector2(-m_leftButtonGroup.sizeDelta.x, leftGroupPosition.y);
        m_leftButtonGroup.DOAnchorPos(leftGroupPosition, 1f).SetEase(Ease.OutBack);

        m_bodyCanvasGroup.alpha = 0f;
        m_bodyCanvasGroup.DOFade(1f, 0.5f).SetDelay(0.8f);

        // The info panel shrinks to 20 high and stays hidden until its delayed tween starts, then
        // it bounces back to the recorded size.
        m_infoPanel.gameObject.SetActive(false);
        Vector2 infoBaseSize = m_infoPanel.sizeDelta;
        m_infoPanel.sizeDelta = new Vector2(m_infoPanel.sizeDelta.x, 20f);
        m_infoPanel.DOSizeDelta(infoBaseSize, 1f).SetEase(Ease.OutBounce).SetDelay(0.8f)
            .OnStart(() =>
            {
                m_infoPanel.gameObject.SetActive(true);
            });  

        // Buttons are wired after 1s, matching the slide tweens, so taps during the entry
        // animation do nothing.
        DOVirtual.DelayedCall(1f, addListeners);
    }

    /// <summary>
    /// Kill(true) completes the old pulse before it is replaced, then the bracket restarts at 26
    /// and yoyos to 22 every 0.25s with no end.
    /// </summary>
    private void animateTreasureBracket()
    {
        if (m_treasureBracketAnimation != null && m_treasureBracketAnimation.IsActive())
        {
            m_treasureBracketAnimation.Kill(true);
        }

        m_treasureSelectBracket.sizeDelta = new Vector2(26f, 26f);
        m_treasureBracketAnimation = m_treasureSelectBracket.DOSizeDelta(new Vector2(22f, 22f), 0.25f).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Same pulse as the treasure bracket; the flashlight selection also uses this bracket.
    /// </summary>
    private void animateCharmBracket()
    {
        if (m_charmBracketAnimation != null && m_charmBracketAnimation.IsActive())
        {
            m_charmBracketAnimation.Kill(true);
        }

        m_charmSelectBracket.sizeDelta = new Vector2(26f, 26f);
        m_charmBracketAnimation = m_charmSelectBracket.DOSizeDelta(new Vector2(22f, 22f), 0.25f).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// Mirrors transitionIn with InBack easing, detaching buttons first. base.close is delayed 1.1s
    /// so it runs after the 1s exit tweens finish.
    /// </summary>
    private void transitionOut()
    {
        removeListeners();
        m_background.fade(1f, 0f, 1f);

        Vector3 endPosition = new Vector2(m_molliRect.anchoredPosition.x, -m_molliRect.sizeDelta.y);
        m_molliRect.DOAnchorPos(endPosition, 1f).SetEase(Ease.InBack);

        Vector3 rightGroupEndPosition = new Vector2(m_rightButtonGroup.sizeDelta.x, m_rightButtonGroup.anchoredPosition.y);
        m_rightButtonGroup.DOAnchorPos(rightGroupEndPosition, 1f).SetEase(Ease.InBack);

        Vector3 leftGroupEndPosition = new Vector2(-m_leftButtonGroup.sizeDelta.x, m_leftButtonGroup.anchoredPosition.y);
        m_leftButtonGroup.DOAnchorPos(leftGroupEndPosition, 1f).SetEase(Ease.InBack);

        m_bodyCanvasGroup.DOFade(0f, 0.5f);

        DOVirtual.DelayedCall(1.1f, base.close);
    }

    // Delegates

    private void OnTreasureSelected(UITreasureDisplay p_display)
    {
        AudioController.Play("UI-ClickDrop");
        m_lastCharmView = null;
        m_lastTreasureDisplay = p_display;
        m_treasureSelectBracket.gameObject.SetActive(true);
        m_charmSelectBracket.gameObject.SetActive(false);

        animateTreasureBracket();
        GameDataEditor.GDETreasureData treasureData = new GameDataEditor.GDETreasureData(p_display.Key);
        m_infoLabel.text = treasureData.description;

        RectTransform rect = p_display.transform as RectTransform;
        Vector3 newPosition = rect.anchoredPosition;
        m_treasureSelectBracket.anchoredPosition = newPosition;
    }

    /// <summary>
    /// Clears the treasure selection, and the text comes from the charm state's formatted
    /// description.
    /// </summary>
    private void OnCharmSelected(CharmView p_charmView)
    {
        AudioController.Play("UI-ClickDrop");
        m_lastCharmView = p_charmView;
        m_lastTreasureDisplay = null;
        m_treasureSelectBracket.gameObject.SetActive(false);
        m_charmSelectBracket.gameObject.SetActive(true);

        animateCharmBracket();
        m_infoLabel.text = p_charmView.charmState.getFormattedDescription();

        Vector3 newPosition = p_charmView.rect.anchoredPosition;
        m_charmSelectBracket.anchoredPosition = newPosition;
    }

    /// <summary>
    /// Clears both remembered selections, so setPage falls back to the flashlight. It moves the
    /// charm bracket onto the flashlight button and shows the flashlight's flavor text.
    /// </summary>
    private void OnFlashlightSelected()
    {
        AudioController.Play("UI-ClickDrop");
        m_lastCharmView = null;
        m_lastTreasureDisplay = null;
        m_treasureSelectBracket.gameObject.SetActive(false);
        m_charmSelectBracket.gameObject.SetActive(true);

        animateCharmBracket();
        m_infoLabel.text = m_currentFlashlightData.flavorText;

        Vector3 newPosition = m_flashlightButton.getRect().anchoredPosition;
        m_charmSelectBracket.anchoredPosition = newPosition;
    }

    /// <summary>
    /// Must attach the same set that removeListeners detaches, or handlers would pile up across
    /// opens.
    /// </summary>
    private void addListeners()
    {
        m_headerPlayButton.onClick.AddListener(OnPlayButton);
        m_playButton.onClick.AddListener(OnPlayButton);
        m_settingsButton.onClick.AddListener(OnSettingsButton);
        m_dailyChallengeButton.onClick.AddListener(openDailyChallenges);
        m_exitButton.onClick.AddListener(OnExitButton);
        m_nextTreasuresButton.onClick.AddListener(OnNextTreasureDisplay);
        m_previousTreasuresButton.onClick.AddListener(OnPreviousTreasureDisplay);
    }

    /// <summary>
    /// Called from close and transitionOut, so the buttons stop responding as soon as the view
    /// starts leaving.
    /// </summary>
    private void removeListeners()
    {
        m_headerPlayButton.onClick.RemoveListener(OnPlayButton);
        m_playButton.onClick.RemoveListener(OnPlayButton);
        m_settingsButton.onClick.RemoveListener(OnSettingsButton);
        m_dailyChallengeButton.onClick.RemoveListener(openDailyChallenges);
        m_exitButton.onClick.RemoveListener(OnExitButton);
        m_nextTreasuresButton.onClick.RemoveListener(OnNextTreasureDisplay);
        m_previousTreasuresButton.onClick.RemoveListener(OnPreviousTreasureDisplay);
    }

    /// <summary>
    /// Switching treasure pages passes true, so a selected treasure moves to slot 0 of the new
    /// page.
    /// </summary>
    private void OnNextTreasureDisplay()
    {
        AudioController.Play("UI-SelectLockedItem");
        currentTreasurePage = 1;
        initTreasureDisplay(true);
    }

    private void OnPreviousTreasureDisplay()
    {
        AudioController.Play("UI-SelectLockedItem");
        currentTreasurePage = 0;
        initTreasureDisplay(true);
    }

    private void OnPlayButton()
    {
        playAction();
    }

    private void OnSettingsButton()
    {
        settingsAction();
    }

    private void OnRestartButton()
    {
        restartAction();
    }

    /// <summary>
    /// Shows the run's collected souls and ectoplasm in the confirm popup. Only the popup's
    /// continue raises exitAction; the handler is attached to each popup this opens.
    /// </summary>
    private void OnExitButton()
    {
        GenericPopupChoice exitConfirm = m_viewController.open<GenericPopupChoice>(ViewDefinition.GENERIC_POPUP_CHOICE);
        exitConfirm.setPopupInfo("EXIT TO MAIN MENU", string.Format("GO BACK TO THE MAIN MENU?\nYOU'LL EARN <color=#8dcbe7>{0} SOULS</color> AND <color=#99ffa6>{1} ECTOPLASM</color> BUT NO XP.", m_gameController.gameState.totalSoulsCollected, m_gameController.gameState.totalEctoplasmCollected), false);
        exitConfirm.continueAction += OnPopupPressedContinue;
    }

    private void OnPopupPressedContinue()
    {
        exitAction();
    }
}
