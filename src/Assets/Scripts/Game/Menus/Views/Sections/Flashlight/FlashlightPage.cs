/*
 * Binds one flashlight's data record and the player's saved state for it to a menu page, then
 * shows the widgets that fit that state. setFlashlight must run first: it stores the record, looks
 * up the state once, loads the icon sprites and initializes the sign and charm container. refresh
 * hides every state-dependent widget, then turns on one of four sets: locked, not yet bought,
 * upgradable or maxed out. Each branch also calls FlashlightScreen.SetupGameModeButtons.
 * OnTabSelected runs refresh again, and refresh reuses the state fetched in setFlashlight rather
 * than looking it up again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using GameDataEditor;

public class FlashlightPage : ViewComponent {

    public FlashlightScreen m_flashlightScreen { get; set; }

    public TextMeshProUGUI m_flashlightCost { get; set; }

    public Image m_flashlightIconImage;
    public Image m_flashlightIconShadow;
    public Image m_flashlightDropShadowImage;

    public Image m_flashlightLockedOverlay;
    public Image m_flashlightBossOverlay;
    public GameObject m_LockedIcon;


    public Button m_infoButton { get; set; }

    public Button m_upgradeContainer { get; set; }
    public Button m_upgradeConfirmContainer { get; set; }
    public Button m_purchaseContainer { get; set; }


    public GameObject m_lockedContainer { get; set; }

    public GameObject m_maxedOutContainer { get; set; }



    public GameObject m_flashlightTvContainer { get; set; }
    public FlashlightTv m_flashlightTv { get; set; }

    public GameObject m_upgradeFlashlightTvBackground { get; set; }

    public FlashlightSign m_flashlightSign { get; set; }

    public EquipCharmSlotContainer m_charmContainer { get; set; }

    public GameObject m_lockedFlashlightConditionContainer { get; set; }
    public TextMeshProUGUI m_lockedFlashlightConditionLabel { get; set; }



    public GameObject m_purchasePendingContainer { get; set; }


    public Button m_playButton { get; set; }

    public Button m_hardModeButton { get; set; }
    public Button m_bossRushButton { get; set; } 


    public Button m_singleRoomButton { get; set; } 
    public Button m_singleBossButton { get; set; } 

    public Button m_buyButton { get; set; }

    /// <summary>
    /// Null until setFlashlight receives a non-null record; refresh and getFlashlightKey depend on
    /// it.
    /// </summary>
    private GDEFlashlightData m_flashlightData;

    /// <summary>
    /// Fetched once in setFlashlight from player data; refresh reads this cached object.
    /// </summary>
    private FlashlightState m_flashlightState;

    public Button m_cycleGameModeRight;
    public Button m_cycleGameModeLeft;

    public GDEFlashlightData flashlightData { get { return m_flashlightData; } }

    public FlashlightState flashlightState { get { return m_flashlightState; } }

    /// <summary>
    /// The state lookup and sprite loads come after the null check, so null data leaves the
    /// previous state and sprites in place, but clears the record so refresh stops early.
    /// </summary>
    public void setFlashlight(GDEFlashlightData p_flashlightData) {
        PlayerData playerData = m_dataController.playerData;

        m_flashlightData = p_flashlightData;

        if (m_flashlightData == null) {
            DebugConsole.LogWarning("Flashlight data is null.");
            return;
        }

        m_flashlightState = playerData.GetFlashlightState(m_flashlightData.Key);

        // Sprite keys come from spritePath plus a suffix: a spritePath of "torch" loads
        // "torch-icon-big" and "torch-drop-shadow". The locked and boss overlays reuse the big
        // icon, and refresh controls whether they show.
        m_flashlightIconImage.sprite = ResourceManager.GetIcon(string.Format("{0}-icon-big", m_flashlightData.spritePath));
        m_flashlightIconShadow.sprite = ResourceManager.GetIcon(string.Format("{0}-icon-big", m_flashlightData.spritePath));
        m_flashlightDropShadowImage.sprite = ResourceManager.GetIcon(string.Format("{0}-drop-shadow", m_flashlightData.spritePath));
        m_flashlightLockedOverlay.sprite = ResourceManager.GetIcon(string.Format("{0}-icon-big", m_flashlightData.spritePath));

        m_flashlightBossOverlay.sprite = ResourceManager.GetIcon(string.Format("{0}-icon-big", m_flashlightData.spritePath));

        // The sign's Initialize clears its remembered flashlight and level, so the first refresh
        // after this draws stars without the level-up pop animation.
        m_flashlightSign.Initialize();
        m_charmContainer.Initialize();
    }


    /// <summary>
    /// Rebuilds the visible widgets from the cached state; it needs setFlashlight to have run with
    /// non-null data that has a state, otherwise it logs and leaves the UI unchanged.
    /// </summary>
    public void refresh() {
        if (m_flashlightData == null) {
            DebugConsole.LogWarning("Flashlight data is null.");
            return;
        }

        if (flashlightState == null) {
            DebugConsole.LogWarningFormat("Flashlight state for {0} is null.", m_flashlightData.Key);
            return;
        }

        // Every conditional widget is hidden first, so each branch below only has to switch on its
        // own set.
        m_upgradeContainer.gameObject.SetActive(false);
        m_upgradeConfirmContainer.gameObject.SetActive(false);
        m_purchaseContainer.gameObject.SetActive(false);
        m_lockedContainer.SetActive(false);
        m_maxedOutContainer.SetActive(false);

        m_charmContainer.gameObject.SetActive(false);

        m_lockedFlashlightConditionContainer.SetActive(false);

        m_playButton.gameObject.SetActive(false);
        m_hardModeButton.gameObject.SetActive(false);
        m_bossRushButton.gameObject.SetActive(false);
        m_singleBossButton.gameObject.SetActive(false);
        m_singleRoomButton.gameObject.SetActive(false);

        m_cycleGameModeLeft.gameObject.SetActive(false);
        m_cycleGameModeRight.gameObject.SetActive(false);

        m_buyButton.gameObject.SetActive(false);

        m_flashlightLockedOverlay.gameObject.SetActive(false);
		TomUtils.SetActive(m_flashlightBossOverlay, false);

        m_purchasePendingContainer.gameObject.SetActive(false);

        m_LockedIcon.SetActive(false);

        // The sign is redrawn on every refresh, whatever the branch.
        m_flashlightSign.setFlashlight(m_flashlightData);

        // Locked is tested before purchased, so a locked flashlight never shows the price, even
        // though it is also unbought.
        if (flashlightState.locked) {
            m_lockedContainer.SetActive(true);

            m_lockedFlashlightConditionContainer.SetActive(true);

            m_buyButton.gameObject.SetActive(true);
            m_flashlightLockedOverlay.gameObject.SetActive(true);
            m_LockedIcon.SetActive(true);

			// Secret flashlights also get the boss overlay on top of the locked overlay.
			if ( flashlightState.IsSecretFlashlight() ) {
				TomUtils.SetActive( m_flashlightBossOverlay, true );
			}

            // A fixed set of keys gets hand-written unlock text; any other key falls through to
            // the level-reward lookup.
            if ( flashlightData.Key == GDEItemKeys.Flashlight_OllysFlashlight ) {
                m_lockedFlashlightConditionLabel.text = "LISTEN TO THE ENTIRETY OF TALVANIX'S TALE.";
            } else if ( flashlightData.Key == GDEItemKeys.Flashlight_KingsBeacon ) {
                m_lockedFlashlightConditionLabel.text = "Chance to unlock in a <color=#f86262>Ghost Baron</color> Boss Chest.";
            } else if ( flashlightData.Key == GDEItemKeys.Flashlight_HotHeadsChamberstick ) {
                m_lockedFlashlightConditionLabel.text = "Small chance to unlock in a <color=#f86262>Blaze Devil</color> Boss Chest.";
            } else if ( flashlightData.Key == GDEItemKeys.Flashlight_NecroScythe ) {
                m_lockedFlashlightConditionLabel.text = "Small chance to unlock in a <color=#f86262>Necro Scholar</color> Boss Chest.";
            } else if ( flashlightData.Key == GDEItemKeys.Flashlight_WormLight ) {
                m_lockedFlashlightConditionLabel.text = "Small chance to unlock in a <color=#f86262>Blast Worm</color> Boss Chest.";
            } else if ( flashlightData.Key == GDEItemKeys.Flashlight_JackOSlashBlade ) {
                m_lockedFlashlightConditionLabel.text = "Small chance to unlock in a <color=#f86262>Pyro Jack</color> Boss Chest.";
            } else if ( flashlightData.Key == GDEItemKeys.Flashlight_PhantomsLantern ) {
                m_lockedFlashlightConditionLabel.text = "Small chance to unlock in a <color=#f86262>Phantom King Omega</color> Boss Chest.";
            } else {

                // Takes the first level-progression entry whose flashlightReward matches this key
                // and shows its key with "Level" removed: an entry keyed "Level12" shows as "level
                // 12".
                GDELevelProgressionData levelState = PlayerUtils.levelProgress.Find( x => x.flashlightReward == m_flashlightData.Key );

                if ( levelState != null ) {
                    m_lockedFlashlightConditionLabel.text = string.Format( "Purchasable at <color=white>level {0}</color>.", levelState.Key.Replace( "Level", string.Empty ) );
                } else {
                    // No level rewards this flashlight, so no condition can be named.
                    m_lockedFlashlightConditionLabel.text = "???";
                }
            }

            
            // Locked and unbought flashlights pass (false, true); owned ones pass (false, false).
            m_flashlightScreen.SetupGameModeButtons( false, true );

        } else if (!flashlightState.purchased) {
            m_purchaseContainer.gameObject.SetActive(true);

            m_buyButton.gameObject.SetActive(true);

            // "N0" adds group separators in the current culture with no decimals: a cost of 12500
            // shows as "12,500" under an English culture.
            m_flashlightCost.text = m_flashlightData.cost.ToString("N0");

            m_purchasePendingContainer.gameObject.SetActive(true);

            m_flashlightScreen.SetupGameModeButtons( false, true );

        } else if (flashlightState.level <= flashlightState.upgrades) {
            m_charmContainer.gameObject.SetActive(true);
            m_charmContainer.setFlashlight(m_flashlightData);



            m_upgradeContainer.gameObject.SetActive(true);
            m_flashlightScreen.SetupGameModeButtons( false, false );
        } else {

            m_charmContainer.gameObject.SetActive( true );
            m_charmContainer.setFlashlight( m_flashlightData );

            m_maxedOutContainer.gameObject.SetActive( true );
            m_flashlightScreen.SetupGameModeButtons( false, false );
        }
    }


    private void setupGameModeButtons() {



    }


    /// <summary>
    /// Selecting the tab redraws the page from the cached state.
    /// </summary>
    public void OnTabSelected() {
        refresh();
    }

    /// <summary>
    /// Needs setFlashlight to have stored a non-null record, or reading Key throws a
    /// NullReferenceException.
    /// </summary>
    public string getFlashlightKey() {
        return m_flashlightData.Key;
    }
}
