/*
 * Shows the settings menu, covering audio, speed-run timer and scanline toggles, purchase restore,
 * platform game services, the account status area, external links and a hidden debug panel. open
 * lays out the screen, syncs the toggles from saved settings and attaches the button handlers
 * through addListeners. close detaches them through removeListeners, so the two lists must stay in
 * step. On Android, the achievement and leaderboard buttons stay hidden until game services report
 * a successful login; every other platform evaluates achievements at once. Setting changes go
 * straight into the player data held by the data controller, and some are followed by a save.
 */
using UnityEngine;
using EasyMobile;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class SettingsScreen : CnCView
{
    public CanvasGroup m_canvasGroup;
    public UIBackground m_background;

    public TextMeshProUGUI versionNumber;
    public DownPressToggle m_musicToggle;
    public DownPressToggle m_soundToggle;
    public Button m_achievementsButton;
    public Button m_leaderboardsButton;
    public DownPressToggle m_speedRunToggle;
    public Button m_discordButton;
    public Button m_restorePurchasesButton;
    public Button m_moreGamesButton;
    public Button m_backButton;
    public Button m_tomTwitterButton;
    public Button m_ixsafenTwitterButton;
    public Button m_pelravioTwitterButton;
    public Button m_lorriTecButton;
    public Button m_valroVelStudiosButton;
    public Button m_valroVelAccountButton;
    public TextMeshProUGUI m_valroVelAccountLabel;
    public GameObject m_solvavanBadge;
    public GameObject m_noInternetText;
    public RectTransform m_content;
    public TextMeshProUGUI m_deviceId;
    public ToggleButton scanLineToggle;

    [Header("IPhoneX")]
    public RectTransform buttonLayout;
    public RectTransform body;
    public RectTransform footer;

    [Header("Debug")]
    public GameObject debugInfo;
    public Button exitDebugInfo;
    public TextMeshProUGUI debugInfoLabel;

    public override void open()
    {
        // When m_iPhoneX is set, the content top inset and three layout blocks are moved by fixed
        // offsets: the button layout down 10 units, the body down 14 and the footer up 14.
        if (m_iPhoneX)
        {
            m_content.offsetMax = new Vector2(m_content.offsetMax.x, -14.0f);
            buttonLayout.anchoredPosition += Vector2.down * 10.0f;
            body.anchoredPosition += Vector2.down * 14.0f;
            footer.anchoredPosition += Vector2.up * 14.0f;
        }

        versionNumber.text = m_dataController.GetVersionStringForDisplay();
        addListeners();

        // The screen and its background both fade in over one second.
        m_canvasGroup.alpha = 0f;
        m_canvasGroup.DOFade(1f, 1f);
        
        m_background.fade(0f, 1f, 1f);

        m_musicToggle.setIsOn(m_dataController.playerData.settings.musicEnabled);
        m_soundToggle.setIsOn(m_dataController.playerData.settings.soundEnabled);
        m_speedRunToggle.setIsOn(m_dataController.playerData.settings.displayTimer);

        // The scanline handler is attached here, outside addListeners, and close removes it
        // separately.
        scanLineToggle.OnValueChanged += OnScaneLineToggle;
        scanLineToggle.SetValue(m_dataController.playerData.settings.scanlines);

        // Fills the account area from the current connectivity and login state.
        RefreshSolvavanButton();

        debugInfo.SetActive(false);
        exitDebugInfo.onClick.AddListener(OnExitDebugInfo);

        // Android hides restore, achievements and leaderboards up front. The two service buttons
        // reappear only through OnUserLoginSuccessAndroid.
        if (Application.platform == RuntimePlatform.Android)
        {
            // turn these off in the meantime. Soon to be used.
            m_restorePurchasesButton.gameObject.SetActive(false);
            m_achievementsButton.gameObject.SetActive(false);
            m_leaderboardsButton.gameObject.SetActive(false);

            m_deviceId.text = m_dataController.playerData.solvavanAccountData.androidDeviceId;

            // Without a network no login is attempted, so the service buttons stay hidden while
            // the screen is open.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                GameServices.UserLoginSucceeded += OnUserLoginSuccessAndroid;
                GameServices.UserLoginFailed += OnUserLoginFailedAndroid;

                // If services are already initialized, no login event will be awaited, so the
                // success handler is called directly to show the buttons.
                if (!GameServices.IsInitialized())
                    GameServices.Init();
                else
                    OnUserLoginSuccessAndroid();
            }
        }
        else
        {
            // Every non-Android platform takes this branch and shows the iOS device id.
            m_deviceId.text = m_dataController.playerData.solvavanAccountData.iosDeviceId;
            m_achievementsController.EvaluateAchievements();
        }

        ConfigureDebugInfoLabel();
    }

    /// <summary>
    /// Both login events are unsubscribed first so one login result is handled once. The buttons
    /// and the controller are checked with Unity's object test, since the event can arrive after
    /// the screen's objects are destroyed.
    /// </summary>
    void OnUserLoginSuccessAndroid()
    {
        GameServices.UserLoginSucceeded -= OnUserLoginSuccessAndroid;
        GameServices.UserLoginFailed -= OnUserLoginFailedAndroid;

        if (m_achievementsButton)
            m_achievementsButton.gameObject.SetActive(true);

        if (m_achievementsController)
            m_achievementsController.EvaluateAchievements();

        if (m_leaderboardsButton)
            m_leaderboardsButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// On failure only the subscriptions are dropped, and the service buttons stay hidden.
    /// </summary>
    void OnUserLoginFailedAndroid()
    {
        GameServices.UserLoginSucceeded -= OnUserLoginSuccessAndroid;
        GameServices.UserLoginFailed -= OnUserLoginFailedAndroid;
    }

    public override void close()
    {
        scanLineToggle.OnValueChanged -= OnScaneLineToggle;

        removeListeners();
        base.close();
    }

    private void Update()
    {
        // backButtonPressed comes from the base view. It routes the device back key through the
        // same path as the on-screen back button.
        if (backButtonPressed)
            OnBackButton();
    }

    /// <summary>
    /// Runs when the account screen exits. It hides the badge, label and account button at once,
    /// then rebuilds the area after one second through DOVirtual.DelayedCall.
    /// </summary>
    private void RefreshSolvavanButtonWithDelay()
    {
        if (m_solvavanBadge && m_valroVelAccountLabel && m_valroVelAccountButton)
        {
            m_solvavanBadge.SetActive(false);
            TomUtils.SetActive(m_valroVelAccountLabel, false);
            TomUtils.SetActive(m_valroVelAccountButton, false);
        }

        DOVirtual.DelayedCall(1f, RefreshSolvavanButton);
    }

    /// <summary>
    /// Picks one of three states. No network shows only the no-internet text. A PlayFab client
    /// login with cloud save set up shows the badge and the username label. Anything else shows
    /// only the account button.
    /// </summary>
    private void RefreshSolvavanButton()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // no internet available.
            m_solvavanBadge.SetActive(false);
            TomUtils.SetActive(m_valroVelAccountLabel, false);
            TomUtils.SetActive(m_valroVelAccountButton, false);
            m_noInternetText.SetActive(true);
        }
        else if (PlayFabClientAPI.IsClientLoggedIn() && m_dataController.IsCloudSaveSetup())
        {
            // client is logged in
            m_solvavanBadge.SetActive(true);
            TomUtils.SetActive(m_valroVelAccountButton, false);
            TomUtils.SetActive(m_valroVelAccountLabel, true);
            // The color tag is TextMeshPro rich text, so the username line renders white.
            m_valroVelAccountLabel.text = string.Format("LOGGED IN AS:\n<color=white>{0}", m_dataController.playerData.solvavanAccountData.username);
            m_noInternetText.SetActive(false);
        }
        else
        {
            // client is not logged in.
            m_solvavanBadge.SetActive(false);
            TomUtils.SetActive(m_valroVelAccountLabel, false);
            TomUtils.SetActive(m_valroVelAccountButton, true);
            m_noInternetText.SetActive(false);
        }
    }

    void OnExitDebugInfo()
    {
        debugInfo.SetActive(false);
    }

    /// <summary>
    /// Builds five lines: device name, system language, version, platform, and whether it is a
    /// mobile platform.
    /// </summary>
    void ConfigureDebugInfoLabel()
    {
        debugInfoLabel.text = string.Format("Device: {0}", SystemInfo.deviceName);
        debugInfoLabel.text += string.Format("\nSystem Lang: {0}", Application.systemLanguage);
        debugInfoLabel.text += string.Format("\nVersion: {0}", m_dataController.GetVersionStringForDisplay());
        debugInfoLabel.text += string.Format("\nPlatform: {0}", Application.platform);
        debugInfoLabel.text += string.Format("\nMobile Platform? {0}", Application.isMobilePlatform);
    }

    /// <summary>
    /// Each subscription here needs a matching removal in removeListeners; a missed one would stack
    /// a duplicate handler on the next open.
    /// </summary>
    void addListeners()
    {
        m_musicToggle.addOnClickAction(OnMusicToggle);
        m_soundToggle.addOnClickAction(OnSoundToggle);
        m_achievementsButton.onClick.AddListener(OnAchivementsButton);
        m_leaderboardsButton.onClick.AddListener(OnLeaderboardsButton);
        m_speedRunToggle.addOnClickAction(OnSpeedRunToggle);
        m_discordButton.onClick.AddListener(OnDiscordButton);
        m_restorePurchasesButton.onClick.AddListener(OnRestorePurchasesButton);
        m_moreGamesButton.onClick.AddListener(OnMoreGamesButton);
        m_backButton.onClick.AddListener(OnBackButton);
        m_tomTwitterButton.onClick.AddListener(OnTomTwitterButton);
        m_ixsafenTwitterButton.onClick.AddListener(OnIxsafenTwitterButton);
        m_pelravioTwitterButton.onClick.AddListener(OnPelravioTwitterButton);
        m_lorriTecButton.onClick.AddListener(OnLorriTecTwitterButton);
        m_valroVelStudiosButton.onClick.AddListener(OnValroVelStudiosButton);
        m_valroVelAccountButton.onClick.AddListener(ValroVelAccountButton);
    }

    void removeListeners()
    {
        m_musicToggle.removeOnClickAction(OnMusicToggle);
        m_soundToggle.removeOnClickAction(OnSoundToggle);
        m_achievementsButton.onClick.RemoveListener(OnAchivementsButton);
        m_leaderboardsButton.onClick.RemoveListener(OnLeaderboardsButton);
        m_speedRunToggle.removeOnClickAction(OnSpeedRunToggle);
        m_discordButton.onClick.RemoveListener(OnDiscordButton);
        m_restorePurchasesButton.onClick.RemoveListener(OnRestorePurchasesButton);
        m_moreGamesButton.onClick.RemoveListener(OnMoreGamesButton);
        m_backButton.onClick.RemoveListener(OnBackButton);
        m_tomTwitterButton.onClick.RemoveListener(OnTomTwitterButton);
        m_ixsafenTwitterButton.onClick.RemoveListener(OnIxsafenTwitterButton);
        m_pelravioTwitterButton.onClick.RemoveListener(OnPelravioTwitterButton);
        m_lorriTecButton.onClick.RemoveListener(OnLorriTecTwitterButton);
        m_valroVelStudiosButton.onClick.RemoveListener(OnValroVelStudiosButton);
        m_valroVelAccountButton.onClick.RemoveListener(ValroVelAccountButton);
    }

    /// <summary>
    /// Writes the new state to the player settings and applies it at once by pausing or unpausing
    /// the music.
    /// </summary>
    void OnMusicToggle(bool p_on)
    {
        DataController dataController = m_controller.GetController<DataController>();
        PlayerData data = dataController.playerData;
        data.settings.musicEnabled = p_on;

        if (p_on)
        {
            AudioController.UnpauseMusic();
        }
        else
        {
            AudioController.PauseMusic(0f);
        }
    }

    void OnSoundToggle(bool p_on)
    {
        // Any playing sound effects are cut before the flag changes, whichever way it is toggled.
        AudioController.StopSFX();
        DataController dataController = m_controller.GetController<DataController>();
        PlayerData data = dataController.playerData;
        data.settings.soundEnabled = p_on;
    }

    /// <summary>
    /// The scanline effect switches immediately and the setting is saved.
    /// </summary>
    void OnScaneLineToggle(bool p_on)
    {
        m_dataController.playerData.settings.scanlines = p_on;
        m_effectsController.scanlines.enabled = p_on;
        m_dataController.Save();
    }

    void ValroVelAccountButton()
    {
        // The account screen opens without its create-account dialogue. When it exits, the account
        // area here is refreshed after a delay.
        SolvavanAccountScreen screen = m_viewController.open<SolvavanAccountScreen>(ViewDefinition.VALROVEL_ACCOUNT_SCREEN);
        screen.showCreateAccountDialogue(false);
        screen.Exit += RefreshSolvavanButtonWithDelay;
    }

    void OnAchivementsButton()
    {
        GameServices.ShowAchievementsUI();
    }

    void OnLeaderboardsButton()
    {
        GameServices.ShowLeaderboardUI();
    }

    void OnSpeedRunToggle(bool p_on)
    {
        m_dataController.playerData.settings.displayTimer = p_on;
        m_dataController.Save();

        // The timer setting is saved either way. The popup only explains that speed-run times are
        // not posted without an account login.
        if (p_on && !m_dataController.IsSignedIntoSolvavanAccount)
        {
            // cannot submit times without a solvavan account login. Tell the player this and explain the benefit of Solvavan Account Logins.
            GenericPopupChoice choice = m_viewController.open<GenericPopupChoice>(ViewDefinition.GENERIC_POPUP_CHOICE);
            choice.setPopupInfo("NO SOLVAVAN ACCOUNT", "Speed run times will not be posted on the leaderboard without a Solvavan Account", true);
        }
    }

    /// <summary>
    /// Each link button opens an external page in the browser through Application.OpenURL.
    /// </summary>
    void OnDiscordButton()
    {
        // open the browser
        Application.OpenURL("https://discordapp.com/invite/examplecommunity");
    }

    /// <summary>
    /// Sets m_grantItemsVisual to false on the IAP controller before restoring; that flag's effect
    /// lies in the controller.
    /// </summary>
    void OnRestorePurchasesButton()
    {
        // set grant items to false.
        m_iapController.m_grantItemsVisual = false;

        // Listen for the restore complete and restore failed events        
        InAppPurchasing.RestoreCompleted += OnRestoreComplete;
        // Both outcome handlers remove both subscriptions, so a later restore starts with a single
        // pair and no handler fires twice.
        InAppPurchasing.RestoreFailed += OnRestoreFailed;

        // Restore expended and non-consumable products
        InAppPurchasing.RestorePurchases();
    }

    void OnRestoreComplete()
    {
        InAppPurchasing.RestoreCompleted -= OnRestoreComplete;
        InAppPurchasing.RestoreFailed -= OnRestoreFailed;

        GenericPopupChoice popupChoice = m_viewController.open<GenericPopupChoice>(ViewDefinition.GENERIC_POPUP_CHOICE);
        // After a successful restore the popup opens and the game data is saved.
        popupChoice.setPopupInfo("Success", "Purchases have been restored!", false);

        // save the game data.
        m_dataController.Save();
    }

    void OnRestoreFailed()
    {
        InAppPurchasing.RestoreCompleted -= OnRestoreComplete;
        InAppPurchasing.RestoreFailed -= OnRestoreFailed;

        GenericPopupChoice popupChoice = m_viewController.open<GenericPopupChoice>(ViewDefinition.GENERIC_POPUP_CHOICE);
        popupChoice.setPopupInfo("Failed", "Failed to restore purchases.", false);
    }

    void OnMoreGamesButton()
    {
        Application.OpenURL("http://www.publisher.example/");
    }

    /// <summary>
    /// Shared by the on-screen back button and the device back key in Update.
    /// </summary>
    void OnBackButton()
    {
        m_viewController.close(ViewDefinition.SETTINGS);
    }

    void OnTomTwitterButton()
    {
        Application.OpenURL("https://twitter.com/example_dev_one");
    }

    void OnIxsafenTwitterButton()
    {
        Application.OpenURL("https://twitter.com/example_dev_two");
    }

    void OnPelravioTwitterButton()
    {
        Application.OpenURL("https://twitter.com/example_dev_three");
    }

    void OnLorriTecTwitterButton()
    {
        Application.OpenURL("https://twitter.com/example_publisher");
    }

    /// <summary>
    /// This button opens the hidden debug panel filled by ConfigureDebugInfoLabel, and
    /// OnExitDebugInfo hides it again.
    /// </summary>
    void OnValroVelStudiosButton()
    {
        debugInfo.SetActive(true);
    }
}
