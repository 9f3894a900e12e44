/*
 * Drives the in-game heads-up display. initialize wires the pause button and sets the chain gauge,
 * boss health, banners, daily challenge and treasure views to their starting state. OnEnterRoom
 * refreshes the display for each room from the game state and player settings. Update swaps the
 * chain gauge for the boss health bar when the state reaches GAME_BOSS_INCOMING, routes the back
 * button to pause and keeps the phantom token count current. OnPauseButton toggles between
 * GAME_UPDATE and GAME_PAUSE and briefly disables the button. The timer label and the token
 * container are hidden while paused or while a treasure is described, each only when its setting
 * or flag is on.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using TMPro;

public class GameHud : CnCView {
    //VARIABLES
    public event System.Action pauseAction = delegate { };
    public event System.Action unpauseAction = delegate { };
    
    public CanvasGroup m_canvas;
    public RectTransform m_header;
    public HeartContainer m_heartContainer;
    public RectTransform m_gameCounterView, m_playerCounterView;
    public RectTransform m_ghostCountDown;
    public Slider m_ghostCountDownSlider;
    public TextMeshProUGUI m_ghostCountDownLabel;

    [Space]
    public BossHealthView m_bossHealthView;
    public ChainGauge m_chainGauge;
    public TreasureDescriptionView m_treasureDescriptionView;
    
    [Space]
    public Button m_pauseButton;
    public TextMeshProUGUI m_timerLabel;
    public CanvasGroup phantomTokenContainer;
    public TextMeshProUGUI phantomTokenLabel;
    
    [Space]
    public BannerContainer m_bannerContainer;
    public DailyChallengeNotification m_dailyChallengeNotification;

    [Space, Header("Pause Play")]
    public RectTransform m_pausePlayRect;
    public Image m_pausePlayIcon;
    public Sprite m_pauseIcon, m_playIcon;

    [Space, Header("Star Notification")]
    public RectTransform m_starNotification;

    [Space]
    public RectTransform m_effectsContainer;
    public RectTransform m_starEffectIcon;
    public RectTransform m_ghostGiftIcon;

    /// <summary>
    /// Captured in initialize, so every slide animation returns the pause button to its resting x
    /// position.
    /// </summary>
    private float m_originPausePlayX = 0f;
    /// <summary>
    /// Kept so a new pause or unpause can complete the running sequence before starting its own.
    /// </summary>
    private Sequence m_pausePlayInOut;

    private Vector2 m_ghostCountDownOutPos;
    /// <summary>
    /// Tracks whether the ghost countdown is faded in, so fades start only on a change.
    /// </summary>
    private bool m_isGhostCountDownIn = false;

    //PROPERTIES
    public TreasureDescriptionView treasureDescriptionView {
        get { return m_treasureDescriptionView; }
    }
    public HeartContainer heartContainer {
        get { return m_heartContainer; }
    }
    public float alpha {
        get { return m_canvas.alpha; }
        set {m_canvas.alpha = value;}
    }
    public bool interactable {
        get { return m_canvas.interactable; }
        set {m_canvas.interactable = value;}
    }

    //METHODS
    public override void initialize(ApplicationController p_controller) {
        base.initialize(p_controller);

        // On iPhone X the HUD top is inset by 14 and the header height is set to 62.
        if(m_iPhoneX) {
            RectTransform rectTransform = transform as RectTransform;
            rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, -14f);
            m_header.sizeDelta = new Vector2(m_header.sizeDelta.x, 62f);
        }

        // Update and OnPauseButton read m_stateController, so initialize must run before the HUD
        // updates.
        m_stateController = m_controller.GetController<StateController>();

        m_pauseButton.onClick.AddListener(OnPauseButton);
        
        m_chainGauge.gameObject.SetActive(true);
        m_bossHealthView.gameObject.SetActive(false);

        m_isGhostCountDownIn = false;
        m_starNotification.gameObject.SetActive(false);

        m_treasureDescriptionView.Initialize();
        m_dailyChallengeNotification.Initialize();

        // Read before any pause animation moves the button.
        m_originPausePlayX = m_pausePlayRect.anchoredPosition.x;

        // The ghost countdown starts fully transparent; addGhostCountDown fades it in.
        var ghostCG = m_ghostCountDown.GetComponent<CanvasGroup>();
        ghostCG.alpha = 0;
        
        TomUtils.SetActive(m_playerCounterView, false);

        m_chainGauge.Initialize();
        m_bannerContainer.Initialize();
        m_bossHealthView.Initialize();

        // Also clears gameState.hasGhostGift, so initializing the HUD drops any ghost gift held.
        removeGhostGift();
    }

    public void OnEnterRoom() {
        string currentRoom = this.m_gameController.gameState.currentRoom;
        GameDataEditor.GDERoomData currentRoomData = new GameDataEditor.GDERoomData(currentRoom);

        // The chain gauge is disabled in the treasure room and re-entered everywhere else.
        if(currentRoom.Equals(GameDataEditor.GDEItemKeys.Room_TreasureRoom)) {
            m_chainGauge.disable();
        }
        else {
            m_chainGauge.OnEnterRoom();
        }

        Player player = m_gameController.player;
        m_heartContainer.setHealth(player.health);

        m_treasureDescriptionView.gameObject.SetActive(false);
        m_bossHealthView.gameObject.SetActive(false);

        m_bannerContainer.playBannerIn(currentRoomData);

        if(m_gameController.gameState.maltoseMachineEnabled) {
            phantomTokenContainer.alpha = 1f;
            // "N0" adds group separators, e.g. 12345 shows as "x12,345" under an English culture.
            phantomTokenLabel.text = "x" + m_gameController.gameState.totalPhantomTokensCollected.ToString("N0");
        }
        else {
            phantomTokenContainer.alpha = 0f;
        }

        if(m_dataController.playerData.settings.displayTimer) {
            TomUtils.SetActive(m_timerLabel, true);
        }
        else {
            TomUtils.SetActive(m_timerLabel, false);
        }
    }

    /// <summary>
    /// Remaining count is clamped at zero. Example: killed 3 of 5 shows "x2" and slider 3/5, and
    /// fades in if hidden; killed 5 of 5 gives 0 and fades out.
    /// </summary>
    public void setGhostCountDown(int p_killed, int p_total) {
        int count = p_total - p_killed;
        if(count < 0)  {
            count = 0;
        }

        m_ghostCountDownLabel.text = string.Format("x{0}", count);
        m_ghostCountDownSlider.maxValue = p_total;
        m_ghostCountDownSlider.value = p_killed;

        if(p_killed < p_total && m_isGhostCountDownIn == false) {
            addGhostCountDown();
        }
        if(count <= 0 && m_isGhostCountDownIn == true) {
            removeGhostCountDown();
        }
    }
    public void addGhostCountDown() {
        var ghostCG = m_ghostCountDown.GetComponent<CanvasGroup>();
        ghostCG.DOFade(1, 1f); 

        m_isGhostCountDownIn = true;
    }
    public void removeGhostCountDown() {
        var ghostCG = m_ghostCountDown.GetComponent<CanvasGroup>();
        ghostCG.DOFade(0, 1f); 

        m_isGhostCountDownIn = false;
    }

    public void showPlayerCurrency() {
        TomUtils.SetActive(m_playerCounterView, true);
    }
    public void hideRealCurrency() {
        TomUtils.SetActive(m_playerCounterView, false);
    }

    /// <summary>
    /// A null pedestal hides the treasure description and restores the token count and timer; a
    /// pedestal shows its treasure and hides them.
    /// </summary>
    public void setTreasurePedastal(TreasurePedastal p_pedastal) {
        if(p_pedastal == null) {
            m_treasureDescriptionView.gameObject.SetActive(false);

            if(m_gameController.gameState.maltoseMachineEnabled) {
                phantomTokenContainer.alpha = 1f;
            }
            if(m_dataController.playerData.settings.displayTimer) {
                TomUtils.SetActive(m_timerLabel, true);
            }
        }
        else {
            m_treasureDescriptionView.gameObject.SetActive(true);
            m_treasureDescriptionView.setTreasure(p_pedastal.treasure.treasure);

            if(m_gameController.gameState.maltoseMachineEnabled) {
                phantomTokenContainer.alpha = 0f;
            }
            if(m_dataController.playerData.settings.displayTimer) {
                TomUtils.SetActive(m_timerLabel, false);
            }
        }
    }

    public void animateHealthRevive() {
        Player player = m_gameController.player;
        m_heartContainer.updateHealth();
    }

    private void Update() {
        // Runs only once per boss, because hiding the chain gauge makes the condition false on
        // later frames; the current room must be a NormalRoom here.
        if(m_stateController.currentState == StateDefinition.GAME_BOSS_INCOMING && m_chainGauge.gameObject.activeSelf) {
            NormalRoom room = (NormalRoom)m_gameController.currentRoom;
            m_bossHealthView.init(room.boss);
            
            // When the boss bar is filled manually, it is left inactive here.
            if(!room.boss.healthBarFilledManual) {                
                m_bossHealthView.gameObject.SetActive(true);
                m_bossHealthView.animateFill();
            }
            
            m_chainGauge.gameObject.SetActive(false);
        }

        // The back button pauses only when getView finds no generic choice popup.
        if(this.backButtonPressed && m_viewController.getView<GenericPopupChoice>(ViewDefinition.GENERIC_POPUP_CHOICE) == null) {
            OnPauseButton();
        }

        // The token label is refreshed every frame while the machine is enabled.
        if(m_gameController.gameState.maltoseMachineEnabled) {
            phantomTokenLabel.text = "x" + m_gameController.gameState.totalPhantomTokensCollected.ToString("N0");
        }
    }

    //STAR NOTIFICATION
    public void turnOnStarNotification() {
        // A copy of the star flies from the daily challenge star to the notification over one
        // second, is destroyed on arrival, and then the notification appears.
        RectTransform starEffect = Instantiate(m_starEffectIcon);
        starEffect.SetParent(m_effectsContainer, false);
        starEffect.position = m_dailyChallengeNotification.m_starIcon.position;
        starEffect.DOMove(m_starNotification.position, 1f, false).OnComplete(delegate {
            Destroy(starEffect.gameObject); 
            m_starNotification.gameObject.SetActive(true);
        });
    }

    /// <summary>
    /// Sets the game-state flag and shows the gift icon with a punch.
    /// </summary>
    public void giveGhostGift() {
        m_gameController.gameState.hasGhostGift = true;

        TomUtils.SetActive(m_ghostGiftIcon, true);
        m_ghostGiftIcon.DOPunchScale(Vector3.one, 0.25f);
    }
    public void removeGhostGift() {
        m_gameController.gameState.hasGhostGift = false;

        TomUtils.SetActive(m_ghostGiftIcon, false);
    }

    public void updateBossHealth(){
        m_bossHealthView.animateFill();
    }

    public override void close() {
        m_pauseButton.onClick.RemoveListener(OnPauseButton);

        base.close();
    }

    private void OnPauseButton() {
        // Presses are ignored while the button is disabled: 1.5 s after pausing and 0.5 s after
        // unpausing.
        if(!m_pauseButton.interactable) {
            return;
        }

        if(m_stateController.currentState == StateDefinition.GAME_UPDATE) {
            // No pause is started while game time is already stopped.
            if(GameTime.timeScale <= 0f) {
                return;
            }

            pauseAction();

            OnPause();
            AudioController.Play("click");

            m_pauseButton.interactable = false;
            StartCoroutine(waitTilOpenPauseMenu());            

        } else if(m_stateController.currentState == StateDefinition.GAME_PAUSE) {
            // Unpausing closes the pause screen, and after 0.5 s the state goes to GAME_COUNT_DOWN
            // instead of straight back to GAME_UPDATE.
            OnUnpause();

            m_viewController.close(ViewDefinition.PAUSE_SCREEN);
            StartCoroutine(waitTilClose());

            AudioController.Play("click");
            m_pauseButton.interactable = false;
        }
    }

    public void DoUnpauseAction() {
        unpauseAction();
    }

    private IEnumerator waitTilClose() {
        yield return new WaitForSeconds(0.5f);
        m_stateController.changeState(StateDefinition.GAME_COUNT_DOWN);
        m_pauseButton.interactable = true;
    }
    private IEnumerator waitTilOpenPauseMenu() {
        yield return new WaitForSeconds(1.5f);
        m_pauseButton.interactable = true;
    }

    public void OnPause() {
        // Kill(true) completes the previous slide, snapping the button to rest with its icon set,
        // before the new one starts.
        if(m_pausePlayInOut != null && m_pausePlayInOut.IsActive()) {
            m_pausePlayInOut.Kill(true);
        }

        m_starNotification.gameObject.SetActive(false);

        m_pausePlayInOut = DOTween.Sequence();
        // The button slides out by its own width, swaps to the play icon at the midpoint, then
        // slides back over one second.
        m_pausePlayInOut.Append(m_pausePlayRect.DOAnchorPosX(m_pausePlayRect.sizeDelta.x, 0.5f).SetEase(Ease.InBack));
        m_pausePlayInOut.AppendCallback(delegate {
            m_pausePlayIcon.sprite = m_playIcon;
        });
    
        m_pausePlayInOut.Append(m_pausePlayRect.DOAnchorPosX(m_originPausePlayX, 1f).SetEase(Ease.OutBack));

        if(m_gameController.gameState.maltoseMachineEnabled) {
            phantomTokenContainer.alpha = 0f;
        }

        if(m_dataController.playerData.settings.displayTimer) {
            TomUtils.SetActive(m_timerLabel, false);
        }
    }
    public void OnUnpause() {
        if(m_pausePlayInOut != null && m_pausePlayInOut.IsActive()) {
            m_pausePlayInOut.Kill(true);
        }

        m_pausePlayInOut = DOTween.Sequence();
        // Unity's implicit bool check skips each step whose object is missing or destroyed.
        if(m_pausePlayRect) {
            m_pausePlayInOut.Append(m_pausePlayRect.DOAnchorPosX(m_pausePlayRect.sizeDelta.x, 0.5f).SetEase(Ease.InBack));
        }        
        if(m_pausePlayIcon) {
            m_pausePlayInOut.AppendCallback(delegate {
                m_pausePlayIcon.sprite = m_pauseIcon;
            });
        }        
        if(m_pausePlayRect) {
            m_pausePlayInOut.Append(m_pausePlayRect.DOAnchorPosX(m_originPausePlayX, 1f).SetEase(Ease.OutBack));
        }        

        if(m_gameController.gameState.maltoseMachineEnabled) {
            phantomTokenContainer.alpha = 1f;
        }

        if(m_dataController.playerData.settings.displayTimer) {
            TomUtils.SetActive(m_timerLabel, true);
        }
    }

    /// <summary>
    /// Losing focus during play pauses the game; this is skipped in the editor.
    /// </summary>
    void OnApplicationFocus(bool hasFocus) {
        if(Application.isEditor)
            return;

        if(!hasFocus && m_stateController.currentState == StateDefinition.GAME_UPDATE) {
            OnPauseButton();
        }
    }
}
