/*
 * Runs the title screen and its switch to the flashlight screen, both sharing one horizontal
 * parallax scroll. open shows the title when arriving from loading and the flashlight screen
 * otherwise, placing the scroller at the matching end. The start button scrolls right and the
 * flashlight screen's back action scrolls left. Each transition swaps the visible screen partway
 * through the scroll. While the title is up, bats are spawned and flown across it each frame, and
 * the back button asks whether to quit. Switching to the flashlight screen stops the bats,
 * destroys them and shows the HUD.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System.Collections.Generic;

public class MainMenuScreen : CnCView
{
    #region prefab variables
    public Image m_tapToStart;
    public Button m_startButton;
    public TextMeshProUGUI versionNumber;
    public RectTransform m_mainMenuContainer;
    public ScrollRect m_parallaxScroller;
    public FlashlightScreen flashlightScreen;
    public DailyChallengeNotificationMain m_challengeNotification;
    #endregion prefab variables

    #region debug variables
    [Space]
    [Header("Bat Spawner")]
    public RectTransform m_batSpawnParent;
    public RectTransform m_batPrefab;
    public float m_minSpawnDelay;
    public float m_maxSpawnDelay;
    #endregion debug variables

    #region private variables
    /// <summary>
    /// True only while the title screen is up; it gates the quit prompt in Update.
    /// </summary>
    private bool m_mainMenuOpen;
	private bool m_spawnBats;
	private float m_spawnDelay;
	private float m_spawnTimer;
	private List<RectTransform> m_bats;
    private Tweener m_tapToStartAnim;
    private GenericPopupChoice m_quitGamePrompt;
    #endregion private variables

    #region public variables
	public float m_scrollDuration = 2.0f;
	public float m_swapScreensDuration = 0.5f;
    public float m_batSpeed = 1.0f;
    #endregion public variables

    /// <summary>
    /// Sets the displayed version text and keeps the state controller that open reads. On the notch
    /// device flag the version label is raised by 10.
    /// </summary>
    public override void initialize(ApplicationController p_controller)
    {
        base.initialize(p_controller);
        versionNumber.text = m_dataController.GetVersionStringForDisplay();
        m_stateController = m_controller.GetController<StateController>();
        m_challengeNotification.Initialize();
        m_challengeNotification.openAction += OnOpenNotification;

        if (m_iPhoneX)
            versionNumber.rectTransform.anchoredPosition += Vector2.up * 10f;
        
    }

    public override void open()
    {
        // Coming from loading or loading game progress starts at the left end (title). Every other
        // previous state starts at the right end (flashlight screen).
        if (m_stateController.lastState == StateDefinition.LOADING || m_stateController.lastState == StateDefinition.LOAD_GAME_PROGRESS)
        {
            m_parallaxScroller.normalizedPosition = Vector2.zero;
            openMainMenu();
        }
        else
        {
            m_parallaxScroller.normalizedPosition = Vector2.right;
            openFlashlightScreen();
        }
    }

    public void showChallengeCompleteNotification(DailyChallengeState p_challenge)
    {
        if (!m_challengeNotification.isActive())
            m_challengeNotification.gameObject.SetActive(true);
        m_challengeNotification.showNotification(p_challenge);
        flashlightScreen.m_dailyChallengeButton.CheckForNotification();
    }

    private void OnOpenNotification()
    {
        flashlightScreen.OnDailyChallengesButton();
    }

    private void Update()
    {
        if (m_spawnBats)
            spawnBats();

        // The prompt is opened only when none exists. The Unity null check treats a destroyed
        // prompt as gone, so closing it allows the next back press to ask again.
        if (m_mainMenuOpen && !m_quitGamePrompt && backButtonPressed)
        {
            m_quitGamePrompt = m_viewController.open<GenericPopupChoice>(ViewDefinition.GENERIC_POPUP_CHOICE);
            m_quitGamePrompt.setPopupInfo("QUIT GAME?", "WOULD YOU LIKE TO QUIT CANDIES 'N CURSES?", false);
            m_quitGamePrompt.continueAction += m_controller.QuitGame;
        }

        // Pressing N shows a test challenge-complete notification.
        if (Input.GetKeyDown(KeyCode.N)) //Debug
        {
            showChallengeCompleteNotification(new DailyChallengeState() {ghostId="skeleton",maxCount=80 });
        }
    }

    /// <summary>
    /// The timer counts up to a random delay between the min and max settings, then spawns a bat
    /// and rerolls the delay. openMainMenu starts the timer at the delay, so the first bat appears
    /// on the next frame with positive deltaTime.
    /// </summary>
    private void spawnBats()
    {
        m_spawnTimer += Time.deltaTime;
        if (m_spawnTimer > m_spawnDelay)
        {
            m_spawnDelay = Random.Range(m_minSpawnDelay, m_maxSpawnDelay);
            m_spawnTimer = 0.0f;

            RectTransform bat = Instantiate(m_batPrefab);
            bat.SetParent(m_batSpawnParent, false);
            float halfScreenSize = 160.0f;
            // With the 160 half-screen constant, a 20-wide bat starts at x = -80 - 20 = -100, just
            // off the left edge, at a random height within the spawn parent.
            float xPos = -(halfScreenSize * 0.5f) - bat.sizeDelta.x;
            float yPos = Random.Range(0.0f, m_batSpawnParent.sizeDelta.y);
            bat.anchoredPosition = new Vector2(xPos, yPos);
            m_bats.Add(bat);
        }
        // Iterating backwards lets RemoveAt drop bats that pass x > 160 plus their width without
        // skipping the next entry.
        for (int i = m_bats.Count - 1; i > -1; --i)
        {
            m_bats[i].anchoredPosition += Vector2.right * m_batSpeed * Time.deltaTime;
            if (m_bats[i].anchoredPosition.x > (160.0f + m_bats[i].sizeDelta.x))
            {
                Destroy(m_bats[i].gameObject);
                m_bats.RemoveAt(i);
            }
        }
    }

    private void transitionToFlashlightScreen()
    {
        // With the default values the scroll runs 2 s and the screen swap happens after 0.5 s,
        // while the scroll is still under way.
        m_parallaxScroller.DONormalizedPos(Vector2.right, m_scrollDuration);
        DOVirtual.DelayedCall(m_swapScreensDuration, openFlashlightScreen);
        
    }

    private void transitionToMainMenu()
    {
        m_parallaxScroller.DONormalizedPos(Vector2.zero, m_scrollDuration);
        DOVirtual.DelayedCall(m_swapScreensDuration, openMainMenu);
    }

    private void openMainMenu()
    {
        m_mainMenuOpen = true;
        m_tapToStart.color = Color.white;
        // Loops the fade forever in yoyo mode; openFlashlightScreen kills it with completion
        // before hiding the image.
        m_tapToStartAnim = m_tapToStart.DOFade(0, 1.0f).SetLoops(-1, LoopType.Yoyo);
        m_startButton.onClick.AddListener(OnStartButton);
        m_mainMenuContainer.gameObject.SetActive(true);
        flashlightScreen.gameObject.SetActive(false);
        flashlightScreen.close();
        m_spawnBats = true;
        m_bats = new List<RectTransform>();
        m_spawnDelay = Random.Range(m_minSpawnDelay, m_maxSpawnDelay);
        m_spawnTimer = m_spawnDelay;
        if (flashlightScreen != null && flashlightScreen.mainMenuHud != null)
        {
            flashlightScreen.mainMenuHud.hide();
        }
    }

    private void openFlashlightScreen()
    {
        if (m_tapToStartAnim != null && m_tapToStartAnim.IsActive()) m_tapToStartAnim.Kill(true);
        m_tapToStart.color = Color.clear;
        m_mainMenuContainer.gameObject.SetActive(false);
        flashlightScreen.gameObject.SetActive(true);
        flashlightScreen.open();
        // Removing before adding keeps at most one subscription from this screen, however many
        // times this screen is opened.
        flashlightScreen.backPressedAction -= OnBackPressed;
        flashlightScreen.backPressedAction += OnBackPressed;
        m_spawnBats = false;
        // The list is null when the flashlight screen was shown first, because only openMainMenu
        // creates it.
        if (m_bats != null)
        {
            for (int i = m_bats.Count - 1; i > -1; --i)
            {
                Destroy(m_bats[i].gameObject);
            }
            m_bats.Clear();
        }
        if (flashlightScreen != null && flashlightScreen.mainMenuHud != null)
        {
            flashlightScreen.mainMenuHud.show();
        }
    }

    /// <summary>
    /// The handler unsubscribes itself so one back press starts one transition;
    /// openFlashlightScreen subscribes it again.
    /// </summary>
    private void OnBackPressed()
    {
        flashlightScreen.backPressedAction -= OnBackPressed;
        transitionToMainMenu();
    }

    private void OnStartButton()
    {
        m_mainMenuOpen = false;
        // The listener is removed here and added again by openMainMenu, so each title visit allows
        // one start.
        m_startButton.onClick.RemoveListener(OnStartButton);
        transitionToFlashlightScreen();
    }
}
