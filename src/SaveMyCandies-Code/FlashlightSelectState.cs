/*
 * Drives the main menu's flashlight screen. Enter opens the menu, attaches a handler to each of
 * the screen's button events, starts the menu music and resets game state. Each mode button
 * detaches every handler first, then sets the game mode, starting room and chosen flashlight on
 * the game controller. It then plays a close transition before changing state. Store, share and
 * settings open other screens, and the back handler does nothing.
 */
using UnityEngine;
using System.Collections;
using EasyMobile;

public class FlashlightSelectState : CnCState
{
	private MainMenuScreen m_mainMenuScreen;
	private FlashlightScreen m_flashlightScreen;

	public FlashlightSelectState() {}

	public override void enter()
	{
		// The flashlight screen is taken from the opened main menu, so the menu must be open
		// before any handler is attached.
		m_mainMenuScreen = m_viewController.open<MainMenuScreen>(ViewDefinition.MAIN_MENU);
		m_flashlightScreen = m_mainMenuScreen.flashlightScreen;
		m_flashlightScreen.playPressedAction += OnPlayPressed;
		m_flashlightScreen.hardModePressedAction += OnHardModePressed;
		m_flashlightScreen.bossRushAction += OnBossRushPressed;
		m_flashlightScreen.singleRoomAction += OnSingleRoomPressed;
		m_flashlightScreen.singleBossAction += OnSingleBossPressed;
		m_flashlightScreen.storePressedAction += OnStorePressed;
		m_flashlightScreen.backPressedAction += OnBackPressed;
		m_flashlightScreen.sharePressedAction += OnSharePressed;
		m_flashlightScreen.settingsPressedAction += OnSettingsPressed;
		
		AudioController.PlayMusic("Main", true);

		// Game state is cleared on each visit, so a run started from this menu begins fresh.
		m_gameController.ResetGameState();
	}

	/// <summary>
	/// Runs the share controller's download-and-apply routine on that controller and ends when that
	/// routine ends.
	/// </summary>
	IEnumerator ShareImage()
	{
		yield return m_shareController.StartCoroutine(m_shareController.DownloadShareAndApplyImage(13));
	}

	private void OnPlayPressed()
	{
		// Detaching first stops further taps during the half-second transition from starting a
		// second run.
		removeListeners ();

		// This default flashlight is used when the screen reports no current selection.
		string flashlightKey = GameDataEditor.GDEItemKeys.Flashlight_MollisFlashlight;

		if (m_flashlightScreen.currentFlashlight != null)
		{
			flashlightKey = m_flashlightScreen.currentFlashlight.flashlightData.Key;
		}

		// Normal mode and boss rush start in the same room, while hard mode starts in a different
		// one.
		m_gameController.m_gameMode = GameMode.NORMAL;
		m_gameController.m_startingRoomName = GameDataEditor.GDEItemKeys.Room_HauntedRoom;
		m_gameController.setFlashlight (flashlightKey);

		m_flashlightScreen.StartCoroutine (transitionToGame ());
	}

	private void OnHardModePressed()
	{
		removeListeners();

		string flashlightKey = GameDataEditor.GDEItemKeys.Flashlight_MollisFlashlight;

		if (m_flashlightScreen.currentFlashlight != null)
		{
			flashlightKey = m_flashlightScreen.currentFlashlight.flashlightData.Key;
		}

		m_gameController.m_gameMode = GameMode.HARD_MODE;
		m_gameController.m_startingRoomName = GameDataEditor.GDEItemKeys.Room_HallsOfSorrowCC;
		m_gameController.setFlashlight(flashlightKey);

		m_flashlightScreen.StartCoroutine(transitionToGame());
	}

	private void OnBossRushPressed()
	{
		removeListeners();

		string flashlightKey = GameDataEditor.GDEItemKeys.Flashlight_MollisFlashlight;

		if (m_flashlightScreen.currentFlashlight != null)
		{
			flashlightKey = m_flashlightScreen.currentFlashlight.flashlightData.Key;
		}
		
		m_gameController.m_gameMode = GameMode.BOSS_RUSH;
		m_gameController.m_startingRoomName = GameDataEditor.GDEItemKeys.Room_HauntedRoom;
		m_gameController.setFlashlight(flashlightKey);
		
		m_flashlightScreen.StartCoroutine(transitionToGame());
	}

	private void OnSingleRoomPressed()
	{
		removeListeners();
		
		string flashlightKey = GameDataEditor.GDEItemKeys.Flashlight_MollisFlashlight;
		
		if (m_flashlightScreen.currentFlashlight != null)
		{
			flashlightKey = m_flashlightScreen.currentFlashlight.flashlightData.Key;
		}
		
		m_gameController.m_gameMode = GameMode.SINGLE_ROOM;
		// Single-room and single-boss modes set no starting room and go to level select rather
		// than straight into the game.
		m_gameController.setFlashlight(flashlightKey);
		
		m_flashlightScreen.StartCoroutine(transitionToLevelSelect());
	}

	private void OnSingleBossPressed()
	{
		removeListeners();
		
		string flashlightKey = GameDataEditor.GDEItemKeys.Flashlight_MollisFlashlight;
		
		if (m_flashlightScreen.currentFlashlight != null)
		{
			flashlightKey = m_flashlightScreen.currentFlashlight.flashlightData.Key;
		}
		
		m_gameController.m_gameMode = GameMode.SINGLE_BOSS;
		m_gameController.setFlashlight(flashlightKey);
		
		m_flashlightScreen.StartCoroutine(transitionToLevelSelect());
	}

	IEnumerator transitionToGame()
	{
		// The close animation is centred on the play button's position and is waited out in full
		// before the menu views close.
		float transitionDuration = 0.5f;
		m_transitionController.animateCloseOnUIElement ((Vector2)TomUtils.getRect(m_flashlightScreen.m_playButton).position, transitionDuration, 0f);
		yield return new WaitForSeconds (transitionDuration);

		m_viewController.close (ViewDefinition.MAIN_MENU);
		m_viewController.close (ViewDefinition.MAIN_MENU_HUD);
		m_stateController.changeState (StateDefinition.GAME_START);
	}

	IEnumerator transitionToLevelSelect()
	{
		float transitionDuration = 0.5f;
		m_transitionController.animateCloseOnUIElement((Vector2)TomUtils.getRect(m_flashlightScreen.m_playButton).position, transitionDuration, 0f);
		yield return new WaitForSeconds(transitionDuration);
		
		m_viewController.close(ViewDefinition.MAIN_MENU);
		m_viewController.close(ViewDefinition.MAIN_MENU_HUD);
		m_stateController.changeState(StateDefinition.LEVEL_SELECT);
		// Unlike the game path, this path reopens the transition from the origin after switching
		// to level select.
		m_transitionController.open(Vector2.zero, transitionDuration);
	}

	IEnumerator transitionToIAPScreen()
	{
		// The state changes first. The menu closes a second later only if the store is still
		// current, so leaving the store within that second keeps the menu open.
		m_stateController.changeState(StateDefinition.STORE);

		yield return new WaitForSeconds(1.0f);

		if (m_stateController.currentState == StateDefinition.STORE)
			m_viewController.close (ViewDefinition.MAIN_MENU);
	}

	private void OnStorePressed()
	{
		removeListeners();
		m_flashlightScreen.StartCoroutine(transitionToIAPScreen());
	}

	private void OnBackPressed()
	{}

	private void OnSharePressed()
	{
		// Sharing runs on the game controller and leaves every listener attached, so the menu
		// stays usable afterwards.
		m_gameController.StartCoroutine(captureScreenShot());
	}

	IEnumerator captureScreenShot() {
		// Capturing after the end of the frame gets the fully rendered image.
		yield return new WaitForEndOfFrame();
		Texture2D texture = Sharing.CaptureScreenshot();
		yield return new WaitForEndOfFrame();
		Sharing.ShareTexture2D(texture, "screenshot", "I'm playing Candies n' Curses! 🍬", string.Empty);
	}

	private void OnSettingsPressed()
	{
		// Settings open over the menu without leaving this state or detaching any listener.
		m_viewController.open<SettingsScreen>(ViewDefinition.SETTINGS);
	}

	/// <summary>
	/// This must undo each subscription made in enter, one for one. A handler left attached would
	/// be added again on the next enter and would then fire twice.
	/// </summary>
	private void removeListeners()
	{
		m_flashlightScreen.playPressedAction -= OnPlayPressed;
		m_flashlightScreen.hardModePressedAction -= OnHardModePressed;
		m_flashlightScreen.bossRushAction -= OnBossRushPressed;
		m_flashlightScreen.singleRoomAction -= OnSingleRoomPressed;
		m_flashlightScreen.singleBossAction -= OnSingleBossPressed;
		m_flashlightScreen.storePressedAction -= OnStorePressed;
		m_flashlightScreen.backPressedAction -= OnBackPressed;
		m_flashlightScreen.sharePressedAction -= OnSharePressed;
		m_flashlightScreen.settingsPressedAction -= OnSettingsPressed;
	}
}
