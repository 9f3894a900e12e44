/*
 * Starts the game. enter initializes pools, begins loading resources and grants ad consent, and on
 * Android with a network connection initializes game services before opening the splash. update
 * waits for saved data and the end of the splash. It then checks version and purchases and starts
 * notifications. Finally it routes to the tutorial (through the account recovery popup when
 * online), to saved progress, or to flashlight select.
 */
using Solvavan9.Scripting.States;
using UnityEngine;
using EasyMobile;
using GameDataEditor;

public class LoadingState : CnCState
{
    public const float SPLASH_OPEN_DELAY = 0.0f;

	private SplashScreen m_splashScreen;
    private ValroVelRecoveryPopup m_valroVelAccountRecovery;

    public override void enter()
    {
        Singleton<PoolController>.Instance.Initialize();
        m_controller.StartCoroutine(ResourceManager.LoadResources());
        Advertising.GrantDataPrivacyConsent();

        // Game services start only on Android, only with a network connection, and only when not
        // already initialized.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                if (!EasyMobile.GameServices.IsInitialized())
                {
                    EasyMobile.GameServices.Init();
                }
            }
        }

        m_splashScreen = m_viewController.open<SplashScreen>(ViewDefinition.SPLASH);
    }

    /// <summary>
    /// Maps owned products to player flags. The launch sale pack also removes ads and unlocks the
    /// pup charm and the GorgersLamp flashlight. Data is saved once at the end even if nothing is
    /// owned.
    /// </summary>
    private void checkForOwnership ()
    {
        if (InAppPurchasing.IsProductOwned("Remove Ads"))
        {
            m_dataController.playerData.adsRemoved = true;
        }

        if (InAppPurchasing.IsProductOwned("Soul Doubler"))
        {
            m_dataController.playerData.soulDoublerObtained = true;
        }

        if (InAppPurchasing.IsProductOwned("Launch Sale - Ads Free Pack"))
        {
            m_dataController.playerData.adsRemoved = true;

            //unlock gorger's lamp
            CharmState pupCharm = m_dataController.playerData.charmData.GetCharmState(GameDataEditor.GDEItemKeys.Charm_pupCharm);
            pupCharm.purchased = true;
            pupCharm.hidden = false;

            FlashlightState gorgersLamp = m_dataController.playerData.GetFlashlightState(GameDataEditor.GDEItemKeys.Flashlight_GorgersLamp);
            gorgersLamp.purchased = true;
            gorgersLamp.locked = false;
        }

        m_dataController.Save();
    }

    public override void update(float p_delta)
    {
        // Nothing proceeds until saved data is loaded.
        if (!m_dataController.dataLoaded)
            return;
        
        // Opening the recovery popup makes m_valroVelAccountRecovery non-null, which stops this
        // block from running again on later ticks.
        if (m_splashScreen != null && m_splashScreen.m_finished && m_valroVelAccountRecovery == null)
        {
            m_viewController.close(ViewDefinition.SPLASH);
			DialogueMenu.instance.Initialize();
            PlayerData player = m_dataController.playerData;

            // Purchase ownership is checked only on Android.
            if (Application.platform == RuntimePlatform.Android)
            {
                checkForOwnership();
            }
            m_dataController.CheckForVersion();

            if (player.initialNotificationOptInGiven)
            {
                m_notificationController.startNotificationCycle();
            }

            if (!player.tutorialData.tutorialGameplayFinished)
            {
                // Without a network connection, the recovery popup is skipped and play goes
                // straight on. Online, the popup's Exit event continues the flow.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    OnLoginComplete();
                }
                else
                {
                    m_valroVelAccountRecovery = m_viewController.open<ValroVelRecoveryPopup>(ViewDefinition.VALROVEL_ACCOUNT_RECOVERY);
                    m_valroVelAccountRecovery.Exit += OnLoginComplete;
                }
            }
            else
            {
                if (m_dataController.HasGameProgress())
                {
                    m_stateController.changeState(StateDefinition.LOAD_GAME_PROGRESS);
                }
                else
                {
                    m_stateController.changeState(StateDefinition.FLASHLIGHT_SELECT);
                }
                
            }
        }
	}

    /// <summary>
    /// Reads the tutorial flag again when called, then sets the Mollis flashlight, normal mode and
    /// the haunted starting room before the intro cutscene.
    /// </summary>
    private void OnLoginComplete()
    {
        if (!m_dataController.playerData.tutorialData.tutorialGameplayFinished)
        {
            m_dataController.playerData.lastFlashlight = GDEItemKeys.Flashlight_MollisFlashlight;
            m_gameController.m_gameMode = GameMode.NORMAL;
            m_gameController.m_startingRoomName = GDEItemKeys.Room_HauntedRoom;
            m_stateController.changeState(StateDefinition.INTRO_CUTSCENE);    
        }
        else
        {
            m_stateController.changeState(StateDefinition.FLASHLIGHT_SELECT);
        }
    }
}
