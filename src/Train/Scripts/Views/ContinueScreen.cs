/*
 * Runs the end-of-run screen: a countdown during which the player may revive by watching a
 * rewarded ad, followed by a game-over sequence that doubles souls and animates experience. open()
 * resets every visual and timer and starts introFuzz, which either starts the looping countdown
 * sounds or goes straight to game over through OnSkipContinueButton. While m_currentState is
 * CONTINUE, Update ticks the countdown; expiry or a skip starts GameOverAnimation. Player choices
 * leave through the public events, and an outside listener may call revive() to play
 * ReviveAnimation. The state field is shared by Update, the coroutines and the button handlers,
 * and WAIT or REVIVE hold off every path into game over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

using UnityEngine.UI;
using EasyMobile;
using TMPro;

public class ContinueScreen : CnCView {
    /// <summary>
    /// Each event starts with an empty delegate, so the handlers below can invoke it without a null
    /// check even when nobody has subscribed.
    /// </summary>
    public event System.Action reviveWithRewardedAd = delegate {};
    public event System.Action doubleSouls = delegate {};
    public event System.Action leaderboard = delegate {};
    public event System.Action achievements = delegate {};
    public event System.Action restart = delegate {};
    public event System.Action exit = delegate {};
    public event System.Action share = delegate {};

    /// <summary>
    /// Length of the countdown in seconds. Its integer part sets how many circle sizes open()
    /// builds, and it also sets how often an eye opens.
    /// </summary>
    public float CONTINUE_MAX_TIME = 10.0f;

    /// <summary>
    /// Update only acts on CONTINUE and GAMEOVER. WAIT (set while an ad revive is pending) and
    /// REVIVE (set by revive()) stop the countdown and make skips and a pending GameOverAnimation
    /// do nothing. FINISHED is set when ReviveAnimation ends.
    /// </summary>
    public enum State {
        INTRO,
        CONTINUE,
        GAMEOVER,
        REVIVE,
        WAIT,
        FINISHED
    }
    public bool m_exitWithoutContinueChance = false;
    public State m_currentState = State.INTRO;
    [Header("Buttons")]
    public Button m_reviveWithRewardedAdsButton;
    public Button m_reviveWithSoulsButton;
    public Button m_doubleSoulsButton;
    public IAPItem m_removeAdsItem;
    public Button m_leaderboardButton;
    public Button m_achievementsButton;
    public Button m_shareButton;
    public Button m_exitButton;
    public CanvasGroup m_exitButtonOverlay;
    public Button m_skipContinueButton;
    public CanvasGroup m_skipContinueButtonCanvas;

    [Space]
    [Header("General Properties")]
    public CanvasGroup m_mainCanvasGroup;
    public HeartContainer m_heartContainer;
    public CanvasGroup m_purchaseOverlay;
    public TextMeshProUGUI m_connectingLabel;

    [Space]
    [Header("Soul Doubler")]
    public CanvasGroup m_soulDoublerMaskBackground;
    public CanvasGroup m_soulDoublerEffectOverlay;
    public GameObject m_x2Multiplier;
    public GameObject m_x2Particle;
    public GameObject m_x4Multiplier;
    public GameObject m_x4Particle;


    [Space]
    [Header("Countdown Sequence")]
    public RectTransform m_circleMask;
    public RectTransform m_eyeContainer;
    public TextMeshProUGUI m_countDownLabel;
    protected float m_continueTime;
    /// <summary>
    /// Target sizes of the shrinking circle mask, one per whole second of countdown, filled in
    /// open().
    /// </summary>
    protected float[] m_circleSizes;
    protected float m_circleMaxSize = 140.0f;
    protected float m_circleMinSize = 70.0f;
    protected float m_circleDecreaseInterval;
    protected float m_circleDecreaseTimer;
    protected int m_currentCircleSize;
    protected DG.Tweening.Tweener m_circleTween;
    protected List<RectTransform> m_closedEyes;
    protected List<RectTransform> m_openEyes;
    /// <summary>
    /// Seconds between two eye openings, computed in open(). For example, 10 seconds and 20 eye
    /// children give 10 * 0.9 / 20 = 0.45.
    /// </summary>
    protected float m_eyesPerSecond;
    protected float m_openEyeTimer;
    /// <summary>
    /// Alternates between -1 and +1 on each shake step, so Molli jitters one unit either side of
    /// the start position and never drifts.
    /// </summary>
    protected int m_molliShakeOffset;
    protected float m_molliShakeMaxDelay;
    protected float m_molliShakeDelay;

    [Space]
    [Header("Continue -> GameOver Transition")]
    public RectTransform m_molliScaredRect;
    public CanvasGroup m_molliScaredShine;
    public CanvasGroup m_molliScaredShadow;
    public RectTransform m_molliGhostRect;
    public CanvasGroup m_molliGhostShine;
    public CanvasGroup m_molliGhostShadow;
    public RectTransform m_molliFlashlight;
    public RectTransform m_continueBanner;
    public RectTransform m_gameOverBanner;
    public CanvasGroup m_gameHudHeader;
    public CanvasGroup m_footerCanvasGroup;
    public CanvasGroup m_gameOverHeader;
    public CanvasGroup m_gameOverBody;
    public CanvasGroup m_gameOverFooter;
    public CanvasGroup m_gameOverBlendMode;


    [Space]
    [Header("Continue -> Revive Transition")]
    public GameObject m_molliContainer;
    public GameObject m_continueBackground;
    public GameObject m_continueMask;
    public RectTransform m_molliHappyRect;
    public GameObject m_reviveBackground;
    public GameObject m_reviveContainer;
    public GameObject m_flashlightCutout;
        
    [Space]
    [Header("Game Over Stuff")]
    public SoulCounterView m_soulsEarnedCounter;
    public ExperienceBar m_experienceBar;
    public ExperienceInfoTallyPopup m_experienceInfoTallyPopup;
    public DoubleSoulsPopup m_doubleSoulsPopup;


    [Space]
    [Header("Free With Ads Properties")]
    public GameObject m_heartIcon;
    public GameObject m_adIcon;
    public TextMeshProUGUI m_reviveHelpText;


    [HideInInspector]
    public bool m_soulsDoubled = false;
    protected bool m_revive = false;
    public Animator m_molliGhost;
    public Animator m_molliGhostSpotlight;

    /// <summary>
    /// Also true with no network when ads are removed, so those players still get the continue
    /// offer. In that case open() labels the revive "FREE".
    /// </summary>
    public bool internetConnected {
    	get {
    		return Application.internetReachability != NetworkReachability.NotReachable || m_dataController.playerData.adsRemoved;
    	}
    }

    private Stem.SoundInstance molliShake;
    private Stem.SoundInstance countDown;
    /// <summary>
    /// Stops the looping sounds when the view is disabled, so they cannot keep playing with no
    /// screen to stop them.
    /// </summary>
    void OnDisable() {
		ReleaseSFX();
	}

	/// <summary>
	/// Turns looping off before stopping, then returns each instance to the sound manager. Clearing
	/// the fields makes a second call a no-op, which matters because expiry, skip, the revive
	/// button and OnDisable can all reach this method.
	/// </summary>
	void ReleaseSFX() {
		if (molliShake != null) {
			molliShake.Looped = false;
			molliShake.Stop();
			Stem.SoundManager.ReleaseSound(molliShake);
			molliShake = null;
		}

		if (countDown != null) {
			countDown.Looped = false;
			countDown.Stop();
			Stem.SoundManager.ReleaseSound(countDown);
			countDown = null;
		}
	}

	/// <summary>
	/// Releases any earlier instances first, so calling this twice does not leave two loops
	/// running. Both sounds loop until ReleaseSFX runs. Nothing is grabbed when sound is disabled.
	/// </summary>
	void PlaySFX() {
		if (AudioController.IsSoundEnabled) {
			ReleaseSFX();

			molliShake = Stem.SoundManager.GrabSound("Molly ShakingLoop");
			if (molliShake != null) {
				molliShake.Looped = true;
				molliShake.Play();
			}

			countDown = Stem.SoundManager.GrabSound("Countdown");
			if (countDown != null) {
				countDown.Looped = true;
				countDown.Play();
			}
		}
	}
    public override void open() {
        // Cancels coroutines left over from an earlier opening, such as an unfinished outro or
        // game-over sequence, before state is reset.
        StopAllCoroutines();
        if(m_iPhoneX) {
        	TomUtils.getRect(m_gameHudHeader).anchoredPosition = new Vector2(0, -20.0f);
        	TomUtils.getRect(m_gameOverHeader).anchoredPosition = new Vector2(0, -20.0f);
        	TomUtils.getRect(m_footerCanvasGroup).anchoredPosition = new Vector2(0, 20.0f);
        	TomUtils.getRect(m_gameOverFooter).anchoredPosition = new Vector2(0, 20.0f);
        }
        // The revive button stays hidden until introFuzz has finished and decided that a continue
        // is offered.
        TomUtils.SetActive(m_reviveWithRewardedAdsButton, false);
        m_continueTime = CONTINUE_MAX_TIME;

        m_currentState = State.INTRO;

        m_openEyes = new List<RectTransform>();
        m_closedEyes = new List<RectTransform>();

        m_doubleSoulsPopup.Initialize();

        // Every eye starts disabled, inactive and in the closed list. updateContinueState later
        // moves them one by one into the open list.
        for(int i = 0; i < m_eyeContainer.childCount; ++i) {
            RectTransform child = m_eyeContainer.GetChild(i) as RectTransform;
            child.GetComponent<EyeView>().disable();
            child.gameObject.SetActive(false);
            m_closedEyes.Add(child);
        }

        m_soulDoublerMaskBackground.alpha = 0;
        m_soulDoublerEffectOverlay.alpha = 0;
        m_x2Particle.SetActive(false);
        m_x2Multiplier.SetActive(false);
        m_x4Multiplier.SetActive(false);
        m_x4Particle.SetActive(false);

        m_purchaseOverlay.alpha = 0;
        m_purchaseOverlay.blocksRaycasts = false;
        m_purchaseOverlay.interactable = false;

        m_openEyeTimer = 0;
        // Only 90% of the countdown is split across the eyes, so the eyes open at a pace that
        // should finish before the timer runs out.
        m_eyesPerSecond = m_continueTime * 0.9f / m_closedEyes.Count;

        m_molliShakeOffset = -1;
        m_molliShakeMaxDelay = 0.05f;
        m_molliShakeDelay = m_molliShakeMaxDelay;

        // The state is set to CONTINUE before the intro plays, so Update starts ticking the
        // countdown while the screen is still fading in.
        m_currentState = State.CONTINUE;

        //Init Vars

        m_circleDecreaseInterval = 1;
        m_circleDecreaseTimer = m_circleDecreaseInterval;

        // The length is the truncated countdown time, for example 10 entries for 10.0 or 10.5
        // seconds. OnRewardedAdSkipped reads the last entry, so CONTINUE_MAX_TIME must be at least
        // 1.
        m_circleSizes = new float[(int)m_continueTime];
        m_circleMask.sizeDelta = new Vector2(m_circleMaxSize, m_circleMaxSize);
        m_currentCircleSize = 0;

        // Sizes fall in equal steps from max toward min. With 140, 70 and 10 seconds the step is
        // 7, giving 133, 126, … 70. updateContinueState advances the index before reading it, so
        // the first shrink after one second goes to entry 1 (126).
        for(int i = 0; i < m_circleSizes.Length; ++i) {
            float sizeDif = m_circleMaxSize - m_circleMinSize;
            float sizeInterval = sizeDif / m_continueTime;
            float size = m_circleMaxSize - sizeInterval * (i+1);
            m_circleSizes[i] = size;
        }

        // With ads removed, the revive shows "FREE" instead of the ad icon.
        if(m_dataController.playerData.adsRemoved) {
            m_adIcon.SetActive(false);
            m_reviveHelpText.text = "FREE";
        }

        m_revive = false;
        m_gameOverBlendMode.alpha = 0;

        Player player = m_gameController.player;
        // With no player object, the heart display is hidden instead of showing a health value.
        if(player) {
            m_heartContainer.setHealth(player.health);
        } else {
            TomUtils.SetActive(m_heartContainer, false);
        }

        // The skip button starts invisible and unclickable on every opening.
        m_skipContinueButtonCanvas.alpha = 0.0f;
        m_skipContinueButtonCanvas.blocksRaycasts = false;
        m_skipContinueButtonCanvas.interactable = false;

        // No continue is offered if the gameplay tutorial is unfinished, if this game was already
        // revived with an ad, or if internetConnected is false. In that case the game-over banner
        // is shown at once, and GameOverAnimation later skips its banner swap. introFuzz checks
        // the same three conditions.
        if(!m_dataController.playerData.tutorialData.tutorialGameplayFinished || m_gameController.gameState.playerRevivedUsingAds || !internetConnected) {
            m_continueBanner.gameObject.SetActive(false);
            m_gameOverBanner.gameObject.SetActive(true);
            m_reviveWithRewardedAdsButton.gameObject.SetActive(false);
            m_countDownLabel.gameObject.SetActive(false);
            m_skipContinueButton.gameObject.SetActive(false);
        } else {
            // The skip button fades in after two seconds. The final true makes the delay ignore
            // the time scale, so it still fires if the game is paused.
            DOVirtual.DelayedCall(2.0f, () => {
                m_skipContinueButtonCanvas.blocksRaycasts = true;
                m_skipContinueButtonCanvas.interactable = true;
                m_skipContinueButtonCanvas.DOFade(1.0f, 0.5f);
            }, true);
        }
        
        StartCoroutine(introFuzz());
        // Listeners are attached as soon as the intro starts. outroFuzz removes them, keeping the
        // two calls paired.
        addListeners();
    }

    public override void close() {
    	// The view is only closed through base.close at the end of outroFuzz, after roughly 0.75
    	// seconds of fade and pixelation.
    	StartCoroutine(outroFuzz());
    }

    // Update is called once per frame
    void Update() {
        // INTRO, WAIT, REVIVE and FINISHED do nothing per frame, so the countdown freezes while an
        // ad revive is pending.
        switch (m_currentState)
        {
            case State.CONTINUE:
                updateContinueState();
                break;
            case State.GAMEOVER:
                updateGameOverState();
                break;
        }
    }

    protected void updateContinueState() {
        if (m_currentState == State.WAIT || m_currentState == State.REVIVE) {
            return;
        }

        // Once per second the index advances and the mask springs to the next size. After the
        // index passes the last entry, no further tween is started.
        m_circleDecreaseTimer -= Time.deltaTime;
        if (m_circleDecreaseTimer <= 0) {
            m_currentCircleSize++;
            if(m_currentCircleSize < m_circleSizes.Length) {
                float size = m_circleSizes[m_currentCircleSize];
                m_circleDecreaseTimer = m_circleDecreaseInterval;
                m_circleMask.DOSizeDelta(new Vector2(size, size), 0.9f).SetEase(Ease.OutElastic);
            }
        }

        // Once each interval, a randomly chosen closed eye outside the circle is activated and
        // moved to the open list. This stops when no closed eyes remain.
        if(m_closedEyes.Count > 0) {
            m_openEyeTimer += Time.deltaTime;
            if(m_openEyeTimer >= m_eyesPerSecond) {
                RectTransform child = GetRandomEye();
                child.gameObject.SetActive(true);
                child.GetComponent<EyeView>().enable();
                m_closedEyes.Remove(child);
                m_openEyes.Add(child);
                m_openEyeTimer = 0.0f;
            }
        }
        
        // Every 0.05 seconds Molli and her shadow are moved by the same offset and the sign flips,
        // so both shake together.
        m_molliShakeDelay -= Time.deltaTime;
        if(m_molliShakeDelay <= 0) {
            m_molliScaredRect.anchoredPosition = new Vector2(m_molliScaredRect.anchoredPosition.x + m_molliShakeOffset, m_molliScaredRect.anchoredPosition.y);
            RectTransform molliShadow = m_molliScaredShadow.GetComponent<RectTransform>();
            molliShadow.anchoredPosition = new Vector2(molliShadow.anchoredPosition.x + m_molliShakeOffset, molliShadow.anchoredPosition.y);
            m_molliShakeOffset *= -1;
            m_molliShakeDelay = m_molliShakeMaxDelay;
        }

        m_continueTime -= Time.deltaTime;
        // Truncation plus one makes the label round up: 9.3 seconds left shows 10, and 0.2 shows
        // 1.
        m_countDownLabel.text = ((int)m_continueTime + 1).ToString();

        // On expiry the sounds stop and the state leaves CONTINUE before the coroutine starts, so
        // Update does not call this method again and start a second game-over sequence.
        if (m_continueTime <= 0 && m_currentState != State.WAIT) {
        	ReleaseSFX();
            m_countDownLabel.gameObject.SetActive(false);
            m_currentState = State.GAMEOVER;
            StartCoroutine(GameOverAnimation());
        }
    }

    protected void updateGameOverState() {
    }

    /// <summary>
    /// Fades the screen in under a pixelation burst: the effect ramps up over 0.5 seconds, then
    /// starts ramping down and is stopped 0.25 seconds later. If the effect is missing, only the
    /// fade runs. Afterwards it either starts the countdown sounds and shows the revive button, or
    /// goes straight to game over.
    /// </summary>
    IEnumerator introFuzz() {
        m_mainCanvasGroup.alpha = 0.0f;
        EffectsController effects = m_controller.GetController<EffectsController>();
        CameraFilterPack_Pixel_Pixelisation pixelEffect = effects.GetScreenEffect<CameraFilterPack_Pixel_Pixelisation>(EffectsController.ScreenEffect.PIXELATION);
        if(pixelEffect) {
            pixelEffect._SizeX = 0.1f;
            pixelEffect._SizeY = 0.1f;
            pixelEffect._Pixelisation = 0.1f;
            pixelEffect.enabled = true;
            
            DOTween.To(()=> pixelEffect._SizeX, x => pixelEffect._SizeX = x, 1, 0.5f);
            DOTween.To(()=> pixelEffect._SizeY, x => pixelEffect._SizeY = x, 1, 0.5f);
            DOTween.To(()=> pixelEffect._Pixelisation, x => pixelEffect._Pixelisation = x, 32, 0.5f);
        }
        m_mainCanvasGroup.DOFade(1.0f, 0.5f);
        yield return new WaitForSeconds(0.5f);

        if(pixelEffect) {
            DOTween.To(()=> pixelEffect._SizeX, x => pixelEffect._SizeX = x, 0.1f, 0.5f);
            DOTween.To(()=> pixelEffect._SizeY, x => pixelEffect._SizeY = x, 0.1f, 0.5f);
            DOTween.To(()=> pixelEffect._Pixelisation, x => pixelEffect._Pixelisation = x, 0.1f, 0.5f);
        }
        yield return new WaitForSeconds(0.25f);
        effects.StopScreenEffect(EffectsController.ScreenEffect.PIXELATION);

        // These are the same conditions open() used to decide whether to show the continue banner,
        // negated into an offer check.
        if(internetConnected && m_dataController.playerData.tutorialData.tutorialGameplayFinished && !m_gameController.gameState.playerRevivedUsingAds) {

			PlaySFX();
            m_currentState = State.CONTINUE;
            TomUtils.SetActive(m_reviveWithRewardedAdsButton, true);
        } else {
            this.OnSkipContinueButton();
        }
    }

    IEnumerator outroFuzz() {
        // Listeners are removed before anything else, so no button can fire while the screen fades
        // away.
        removeListeners();

        m_mainCanvasGroup.alpha = 1.0f;
        EffectsController effects = m_controller.GetController<EffectsController>();
        CameraFilterPack_Pixel_Pixelisation pixelEffect = effects.GetScreenEffect<CameraFilterPack_Pixel_Pixelisation>(EffectsController.ScreenEffect.PIXELATION);
        if(pixelEffect) {
            pixelEffect._SizeX = 0.1f;
            pixelEffect._SizeY = 0.1f;
            pixelEffect._Pixelisation = 0.1f;
            pixelEffect.enabled = true;
            
            DOTween.To(()=> pixelEffect._SizeX, x => pixelEffect._SizeX = x, 1, 0.5f);
            DOTween.To(()=> pixelEffect._SizeY, x => pixelEffect._SizeY = x, 1, 0.5f);
            DOTween.To(()=> pixelEffect._Pixelisation, x => pixelEffect._Pixelisation = x, 32, 0.5f);
        }
        m_mainCanvasGroup.DOFade(0.0f, 0.5f);
        yield return new WaitForSeconds(0.5f);

        if(pixelEffect) {
            DOTween.To(()=> pixelEffect._SizeX, x => pixelEffect._SizeX = x, 0.1f, 0.5f);
            DOTween.To(()=> pixelEffect._SizeY, x => pixelEffect._SizeY = x, 0.1f, 0.5f);
            DOTween.To(()=> pixelEffect._Pixelisation, x => pixelEffect._Pixelisation = x, 0.1f, 0.5f);
        }
        yield return new WaitForSeconds(0.25f);
        effects.StopScreenEffect(EffectsController.ScreenEffect.PIXELATION);
        base.close();
    }

    /// <summary>
    /// Waits for the end of the frame, then gives up if an ad revive moved the state to WAIT in the
    /// meantime. Otherwise it marks the player dead and saves a checkpoint. It then plays the ghost
    /// transformation, applies any soul doubling, saves, and finally enables exit and starts the
    /// level-gain animation.
    /// </summary>
    IEnumerator GameOverAnimation() {
        yield return new WaitForEndOfFrame();

        if (m_currentState == State.WAIT) {
            yield break;
        }

        // The remove-ads offer is hidden once ads are already removed; otherwise the item is
        // pointed at that product.
        if (m_dataController.playerData.adsRemoved) {
            m_removeAdsItem.gameObject.SetActive(false);
        } else {
            m_removeAdsItem.setItemId("Remove Ads");
        }

        PoolController.ClearAllPools();
        // Exit stays disabled until the whole sequence, including any soul doubling, has finished
        // at the end of this coroutine.
        m_exitButton.interactable = false;

        m_experienceBar.Initialize();
        m_experienceInfoTallyPopup.Initialize();
        m_experienceInfoTallyPopup.GetComponent<CanvasGroup>().alpha = 0.0f;

        m_gameController.gameState.dead = true;
        m_gameController.SaveCheckpoint();

        float pauseDuration = 1.0f;

        // Every eye is shown and stops floating while the blend overlay fades in over one second.
        // Floating is turned back on when the overlay fades out.
        for(int i = 0; i < m_eyeContainer.childCount; i++) {
            var child = m_eyeContainer.GetChild(i);
            child.gameObject.SetActive(true);
            var eye = child.GetComponent<EyeView>();
            eye.m_float = false;
        }

        m_gameOverBlendMode.DOFade(1.0f, pauseDuration);
        m_footerCanvasGroup.DOFade(0.0f, pauseDuration);
        m_footerCanvasGroup.blocksRaycasts = false;
        yield return new WaitForSeconds(pauseDuration);


        m_gameOverBlendMode.DOFade(0.0f, pauseDuration);
        for(int i = 0; i < m_eyeContainer.childCount; i++) {
            var child = m_eyeContainer.GetChild(i);
            var eye = child.GetComponent<EyeView>();
            eye.m_float = true;
        }

        float fadeTime = 1.0f;
        m_molliScaredShine.DOFade(1.0f, fadeTime * 0.5f);
        m_molliScaredShadow.DOFade(0.0f, fadeTime);
        m_gameHudHeader.DOFade(0.0f, fadeTime);

        AudioController.Play("GameOverTransformSoul");
        yield return new WaitForSeconds(fadeTime * 0.5f);
        
        // Scared Molli shrinks to nothing while the ghost grows from 23x27 to its authored size.
        // That size is read before it is overwritten, so it serves as the tween target.
        m_molliScaredRect.DOSizeDelta(Vector2.zero, fadeTime * 0.5f);
        Vector2 molliGhostTargetSize = m_molliGhostRect.sizeDelta;
        m_molliGhostRect.sizeDelta = new Vector2(23, 27);
        m_molliGhostRect.gameObject.SetActive(true);
        m_molliGhostRect.DOSizeDelta(molliGhostTargetSize, fadeTime * 0.5f);

        // The continue banner squashes to double width and zero height. If the game-over banner is
        // not already showing, it starts from that squashed size and springs back to the continue
        // banner's original size, which reads as one banner turning into the other.
        Vector2 continueBannerSize = m_continueBanner.sizeDelta;
        Vector2 targetBannerSize = new Vector2(m_continueBanner.sizeDelta.x * 2.0f, 0.0f);

        if(m_continueBanner.gameObject.activeSelf) {
            m_continueBanner.DOSizeDelta(targetBannerSize, fadeTime * 0.5f).SetEase(Ease.OutBack);
        }

        yield return new WaitForSeconds(fadeTime * 0.5f);
        if(!m_gameOverBanner.gameObject.activeSelf) {
            m_continueBanner.gameObject.SetActive(false);
            m_gameOverBanner.sizeDelta = targetBannerSize;
            m_gameOverBanner.gameObject.SetActive(true);
            m_gameOverBanner.DOSizeDelta(continueBannerSize, fadeTime).SetEase(Ease.OutElastic);
        }

        // The flashlight's authored position is kept as the target, then it is moved onto the
        // ghost and bounces back out to that position.
        Vector2 molliFlashlightTargetPos = m_molliFlashlight.anchoredPosition;
        m_molliFlashlight.anchoredPosition = m_molliGhostRect.anchoredPosition;
        m_molliFlashlight.gameObject.SetActive(true);
        m_molliFlashlight.DOAnchorPos(molliFlashlightTargetPos, fadeTime).SetEase(Ease.OutBounce);


        m_molliGhostShine.DOFade(0.0f,fadeTime * 0.5f);
        m_molliGhostShadow.DOFade(1.0f, fadeTime * 0.5f);
        m_eyeContainer.GetComponent<CanvasGroup>().DOFade(0.5f, fadeTime);
        yield return new WaitForSeconds(fadeTime * 0.5f);

        m_molliGhost.Play("Idle");
        m_molliGhostSpotlight.Play("Idle");

        m_gameOverHeader.DOFade(1.0f, fadeTime * 0.5f);
        m_gameOverBody.DOFade(1.0f, fadeTime * 0.5f);
        m_gameOverFooter.DOFade(1.0f, fadeTime * 0.5f);
        m_experienceInfoTallyPopup.GetComponent<CanvasGroup>().DOFade(1.0f, fadeTime * 0.5f);
        m_gameOverFooter.blocksRaycasts = true;
        m_gameOverFooter.interactable = true;

        // These three tweens loop forever in yoyo mode: the exit overlay pulses, the body bobs by
        // 4 units, and the circle breathes around its minimum size.
        m_exitButtonOverlay.DOFade(1, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        m_experienceInfoTallyPopup.GetComponent<CanvasGroup>().blocksRaycasts = true;
        m_experienceInfoTallyPopup.GetComponent<CanvasGroup>().interactable = true;

        RectTransform body = m_gameOverBody.transform as RectTransform;
        Vector2 pos = body.anchoredPosition;

        body.DOAnchorPos(pos + Vector2.up * 4, 1.0f).SetLoops(-1, LoopType.Yoyo);
        m_circleMask.DOSizeDelta(new Vector2(m_circleMinSize + 4, m_circleMinSize + 4), 1.0f).SetLoops(-1, LoopType.Yoyo);

        yield return new WaitForSeconds(0.4f);


        // The owned soul doubler is applied with an animation only once per game state; the flag
        // is saved right away. On later game overs in the same game state, only its x2 badge is
        // shown again.
        if(m_dataController.playerData.soulDoublerObtained && !m_gameController.gameState.usedSoulDoubler) {
            yield return StartCoroutine(DoubleSoulsAnimation());
            
            m_gameController.gameState.usedSoulDoubler = true;
            m_dataController.SaveGameState();
        } else if(m_dataController.playerData.soulDoublerObtained) {
            m_x2Multiplier.SetActive(true);
            m_x2Particle.SetActive(true);
        }

        // When ads are not removed and the ad doubling is unused, the popup is offered only if
        // online, past the tutorial, and with souls to double. The coroutine then waits for as
        // long as the popup object stays active. Otherwise it waits briefly and marks souls as
        // doubled.
        if(!m_dataController.playerData.adsRemoved && !m_gameController.gameState.doubledSoulsUsingAds) {
            if(Application.internetReachability != NetworkReachability.NotReachable && m_dataController.playerData.tutorialData.tutorialGameplayFinished && m_gameController.gameState.totalSoulsCollected > 0) {
               m_doubleSoulsPopup.open();
            }

            while(m_doubleSoulsPopup.gameObject.activeSelf) {
                yield return null;
            }

        } else {
            yield return new WaitForSeconds(0.25f);
            m_soulsDoubled = true;
        }
        

        // With ads removed and no ad doubling used yet, m_soulsDoubled was just set, so the
        // doubling plays for free. If the doubler already showed x2, DoubleSoulsAnimation upgrades
        // it to x4. The other branches only restore the badges on repeat game overs: x4 when both
        // doublings were used, x2 when only the ad one was.
        if(m_soulsDoubled && !m_gameController.gameState.doubledSoulsUsingAds) {
            yield return StartCoroutine(DoubleSoulsAnimation());
            m_gameController.gameState.doubledSoulsUsingAds = true;
            m_dataController.SaveGameState();
        } else if (m_dataController.playerData.soulDoublerObtained && m_gameController.gameState.doubledSoulsUsingAds) {
            m_x2Multiplier.SetActive(false);
            m_x2Particle.SetActive(false);

            m_x4Multiplier.SetActive(true);
            m_x4Particle.SetActive(true);
        } else if(m_gameController.gameState.doubledSoulsUsingAds) {
            m_x2Multiplier.SetActive(true);
            m_x2Particle.SetActive(true);
        }

        m_dataController.SaveGameState();
        m_exitButton.interactable = true;
        m_experienceBar.animateLevelGain();
    }

    /// <summary>
    /// Chooses the x4 badge when the x2 badge is already visible. A mask blocks input while the
    /// overlay flashes and the counter animates. The game state's soul total is doubled after the
    /// counter flow starts, for example 15 becomes 30, and a second doubling in the same sequence
    /// makes it 60.
    /// </summary>
    IEnumerator DoubleSoulsAnimation() {
        bool isx4 = false;
        GameObject multiplier = m_x2Multiplier;
        GameObject particle = m_x2Particle;
        
        if(m_x2Multiplier.activeInHierarchy) {
            isx4 = true;
            multiplier = m_x4Multiplier;
            particle = m_x4Particle;
        }

        m_soulDoublerMaskBackground.blocksRaycasts = true;
        m_soulDoublerMaskBackground.interactable = true;
        m_soulDoublerMaskBackground.DOFade(1, 0.25f);

        TomUtils.getRect(multiplier).DOShakeAnchorPos(0.5f, 100, 10, 90, false, true);
        m_soulDoublerEffectOverlay.DOFade(1.0f, 0.5f);

		if (m_dataController.playerData.settings.soundEnabled) 
        {
        	AudioController.Play("UI-ClaimReward", isx4 ? 1.2f : 1.0f, 0.0f);
        }
        yield return new WaitForSeconds(0.5f);

        TomUtils.getRect(m_soulDoublerEffectOverlay).DOScale(Vector3.one * 1.2f, 0.5f).SetEase(Ease.OutBack);

        yield return new WaitForSeconds(0.25f);
        m_soulDoublerEffectOverlay.DOFade(0.0f, 0.25f);

        m_soulsEarnedCounter.createRewardFlow(m_gameController.gameState.totalSoulsCollected, 
            m_gameController.gameState.totalSoulsCollected * 2, 
            m_doubleSoulsButton.GetComponent<RectTransform>(), false);
        
        m_gameController.gameState.totalSoulsCollected = m_gameController.gameState.totalSoulsCollected * 2;
        AudioController.Play("Pickup-Heart");

        if(isx4) {
            m_x2Multiplier.SetActive(false);
            m_x2Particle.SetActive(false);
        }

        multiplier.SetActive(true);
        particle.SetActive(true);

        yield return new WaitForSeconds(0.25f);

        m_soulDoublerMaskBackground.blocksRaycasts = false;
        m_soulDoublerMaskBackground.interactable = false;
        m_soulDoublerMaskBackground.DOFade(0.0f, 0.5f);

        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Swaps the countdown scene for the revive scene. Each eye dissipates toward the revive
    /// container, and the circle grows back to full size. The flashlight cutout is hidden for 0.3
    /// seconds and then shown again. After two seconds in total, the state becomes FINISHED, which
    /// Update ignores.
    /// </summary>
    IEnumerator ReviveAnimation() {
        m_continueBackground.SetActive(false);
        m_continueMask.SetActive(false);
        m_molliContainer.SetActive(false);
        m_continueBanner.gameObject.SetActive(false);
        m_countDownLabel.gameObject.SetActive(false);
        m_flashlightCutout.SetActive(false);

        m_reviveBackground.SetActive(true);
        m_reviveContainer.SetActive(true);

        m_footerCanvasGroup.DOFade(0, 0.5f);

        m_heartContainer.updateHealth();
        for(int i = 0; i < m_eyeContainer.childCount; i++) {
            var child = m_eyeContainer.GetChild(i);
            var eye = child.GetComponent<EyeView>();
            eye.dissapate(((RectTransform)m_reviveContainer.transform).anchoredPosition);
        }

		AudioController.Play("Continue");

        m_circleMask.DOSizeDelta(new Vector2(m_circleMaxSize, m_circleMaxSize), 1.0f).SetEase(Ease.OutBack);

        m_molliHappyRect.DOPunchScale(Vector2.one * 0.25f, 1.0f, 2, 10);
        yield return new WaitForSeconds(0.3f);
        m_flashlightCutout.SetActive(true);
        yield return new WaitForSeconds(1.7f);
        
        m_currentState = State.FINISHED;
    }


    /// <summary>
    /// Picks random closed eyes for at most 100 tries until one lies outside the circle mask,
    /// meaning its distance from the mask centre exceeds the mask's half-width plus the eye's
    /// half-width and half-height. If no try succeeds, the last pick is returned anyway. For
    /// example, a 140 mask and a 20x30 eye need a distance above 85. The caller ensures the list is
    /// not empty.
    /// </summary>
    protected RectTransform GetRandomEye() {
        int attempts = 100;
        int currentAttempt = 0;
        bool isTrue = false;
        RectTransform rect = null;
        
        while(!isTrue) {
            currentAttempt++;

            if(currentAttempt > attempts) {
                break;
            }

            rect = m_closedEyes[Random.Range(0, m_closedEyes.Count)];


            Vector2 circleMaskSize = m_circleMask.sizeDelta * 0.5f;
            Vector2 pos = m_circleMask.anchoredPosition;

            Vector2 eyeSize = rect.sizeDelta * 0.5f;
            Vector2 eyePos = rect.anchoredPosition;
            
            float dist = Vector2.Distance(eyePos, pos);
            isTrue = (dist) > (circleMaskSize.x + eyeSize.x) && (dist) > (circleMaskSize.x + eyeSize.y);
        }

        return rect;
    }

    /// <summary>
    /// Every subscription here has a matching removal in removeListeners. open() and outroFuzz keep
    /// the two calls paired.
    /// </summary>
    public void addListeners() {
        m_reviveWithRewardedAdsButton.onClick.AddListener(OnReviveWithRewardedAdsButton);
        m_doubleSoulsButton.onClick.AddListener(OnDoubleSoulsButton);
        m_exitButton.onClick.AddListener(OnExitButton);
        m_shareButton.onClick.AddListener(OnShare);
        m_skipContinueButton.onClick.AddListener(OnSkipContinueButton);
        m_experienceBar.xpInfoTogglePressedAction += OnToggleExperienceInfo;

        m_removeAdsItem.purchaseStartedHandler += OnPurchaseStarted;
        m_removeAdsItem.purchaseCompleteHandler += OnPurchaseComplete;
        m_removeAdsItem.purchaseFailureHandler += OnPurchaseFailure;
    }

    public void removeListeners() {
        m_reviveWithRewardedAdsButton.onClick.RemoveListener(OnReviveWithRewardedAdsButton);
        m_doubleSoulsButton.onClick.RemoveListener(OnDoubleSoulsButton);
        m_exitButton.onClick.RemoveListener(OnExitButton);
        m_shareButton.onClick.RemoveListener(OnShare);
        m_skipContinueButton.onClick.RemoveListener(OnSkipContinueButton);
        m_experienceBar.xpInfoTogglePressedAction -= OnToggleExperienceInfo;

        m_removeAdsItem.purchaseStartedHandler -= OnPurchaseStarted;
        m_removeAdsItem.purchaseCompleteHandler -= OnPurchaseComplete;
        m_removeAdsItem.purchaseFailureHandler -= OnPurchaseFailure;
    }

    /// <summary>
    /// Stops the sounds and enters WAIT before raising the event. This freezes the countdown and
    /// blocks skips and a pending GameOverAnimation until revive() moves the state on.
    /// </summary>
    public void OnReviveWithRewardedAdsButton() {
    	ReleaseSFX();
        m_currentState = State.WAIT;
        reviveWithRewardedAd();
    }

    public void OnDoubleSoulsButton() {
        doubleSouls();
    }

    public void OnLeaderBoardButton() {
        leaderboard();
    }

    public void OnAchivementsButton() {
        achievements();
    }

    public void OnRestartButton() {
        restart();
    }

    /// <summary>
    /// Exit and share are ignored until the experience bar reports that its animation has finished.
    /// </summary>
    public void OnExitButton() {
        if(m_experienceBar.finished) {
            exit();
        }
    }

    public void OnShare() {
        if(m_experienceBar.finished) {
            share();
        }
    }

    /// <summary>
    /// The overlay covers the screen while a store purchase runs. It is hidden on both completion
    /// and failure.
    /// </summary>
    void OnPurchaseStarted(string p_id) {
        showOverlay("CONNECTING TO STORE...");
    }

    void OnPurchaseComplete(IAPProduct p_product) {
        hideOverlay();
    }

    void OnPurchaseFailure(IAPProduct p_product) {
        hideOverlay();
    }

    /// <summary>
    /// Ignored while an ad revive is pending or running. introFuzz also calls this when no continue
    /// is offered.
    /// </summary>
    public void OnSkipContinueButton() {
        if (m_currentState == State.WAIT || m_currentState == State.REVIVE) {
            return;
        }
        OnRewardedAdSkipped();
    }

    /// <summary>
    /// Ends the countdown at once, as if the timer had expired: the mask jumps to the smallest
    /// size, every eye is enabled, and the game-over sequence starts.
    /// </summary>
    public void OnRewardedAdSkipped() {
        float size = m_circleSizes[m_circleSizes.Length - 1];
        m_circleMask.DOSizeDelta(new Vector2(size, size), 0.9f).SetEase(Ease.OutElastic);

        for(int i = 0; i < m_eyeContainer.childCount; i++) {
            var child = m_eyeContainer.GetChild(i);
            var eye = child.GetComponent<EyeView>();
            eye.enable();
        }

        m_countDownLabel.gameObject.SetActive(false);
        m_currentState = State.GAMEOVER;
        ReleaseSFX();

        StartCoroutine(GameOverAnimation());

    }


    void OnToggleExperienceInfo(bool p_value) {
        if(p_value) {
            m_experienceInfoTallyPopup.open();
        } else {
            m_experienceInfoTallyPopup.close();
        }
    }

   
    /// <summary>
    /// Entering REVIVE stops the countdown and makes skips ignored while ReviveAnimation plays.
    /// </summary>
    public void revive() {
        m_revive = true;
        m_currentState = State.REVIVE;
        StartCoroutine(ReviveAnimation());
    }
    
    /// <summary>
    /// Input is blocked as soon as the overlay starts fading in, so no other button can be pressed
    /// during a purchase.
    /// </summary>
    public void showOverlay(string p_message) {
        m_purchaseOverlay.blocksRaycasts = true;
        m_purchaseOverlay.interactable = true;
        m_purchaseOverlay.DOFade(1, 0.5f);

        m_connectingLabel.text = p_message;
    }

    public void hideOverlay() {
        // Input stays blocked until the fade-out completes, and is then released in the completion
        // callback.
        m_purchaseOverlay.DOFade(0.0f, 0.5f).OnComplete(() => {
            m_purchaseOverlay.blocksRaycasts = false;
            m_purchaseOverlay.interactable = false;
        });
    }
}
