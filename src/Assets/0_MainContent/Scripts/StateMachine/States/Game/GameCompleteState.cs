/*
 * Runs the screen shown after a completed run. enter opens the complete view, using the CC variant
 * when the game state is in CC mode, and wires the view's double-souls, exit and share events to
 * the handlers here. Double souls shows a rewarded ad and reacts to whichever of its completed or
 * skipped callbacks fires. Exit pays out the collected currencies and saves. Outside CC mode it
 * then asks through a popup whether to go on to CC mode; in CC mode it goes straight back to
 * flashlight select. The transition coroutines run on the game controller, cover the screen,
 * unload the Game scene and then change state.
 */
using DG.Tweening;
using EasyMobile;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameCompleteState : CnCState
{
    /// <summary>
    /// Set in enter and read by every handler below; the transition coroutines also use its masks
    /// and exit button.
    /// </summary>
    private GameCompleteScreen m_continueScreen;

	/// <summary>
	/// Answer flags written by the popup callbacks. AskToContinue polls hasAnsweredCCPopup each
	/// frame, then branches on continueToCC.
	/// </summary>
	private bool hasAnsweredCCPopup = false;
	private bool continueToCC = false;

	public GameCompleteState() : base() { }

	#region State Lifecycle
    public override void enter()
    {
        // Open the game complete screen.
        if (m_gameController.gameState.IsCCMode())
            m_continueScreen = m_viewController.open<GameCompleteScreen>(ViewDefinition.GAME_COMPLETE_CC);
        else
            m_continueScreen = m_viewController.open<GameCompleteScreen>(ViewDefinition.GAME_COMPLETE);

        // Subscribed only after the view is open, because addListeners dereferences
        // m_continueScreen.
        addListeners();
    }

    public override void exit()
    {
        base.exit();
    }
	#endregion

	#region Event Handling
	private void addListeners()
    {
        m_continueScreen.doubleSouls += OnDoubleSoulsButton;
        m_continueScreen.exit += OnExitButton;
        m_continueScreen.share += OnShareButton;
    }

    private void removeListeners()
    {
		m_continueScreen.doubleSouls -= OnDoubleSoulsButton;
		m_continueScreen.exit -= OnExitButton;
		m_continueScreen.share -= OnShareButton;
	}

	public void OnShareButton()
	{
		// Started on the game controller so the share work can yield across several frames.
		m_gameController.StartCoroutine(CreateShareImage());
	}

	public void OnDoubleSoulsButton()
	{
        // Both callbacks are attached before the ad is shown. Each handler detaches both, so once
        // either fires, neither stays attached for a later ad.
        m_adsController.RewardedAdCompleted += OnDoubleSouls;
        m_adsController.RewardedAdSkipped += OnDoubleSoulsSkipped;
        m_adsController.ShowRewardedAd();
	}

	private void OnDoubleSouls(RewardedAdNetwork p_rewardedAdNetwork, AdPlacement p_adLocation)
	{
        m_adsController.RewardedAdCompleted -= OnDoubleSouls;
        m_adsController.RewardedAdSkipped -= OnDoubleSoulsSkipped;

		// The view may be gone by the time the ad returns, so only the UI updates are guarded; the
		// counter and the save still run.
		if (m_continueScreen)
		{
			m_continueScreen.soulsDoubled = true;
			m_continueScreen.m_doubleSoulsPopup.close();
			m_continueScreen.m_doubleSoulsButton.gameObject.SetActive(false);
		}

        // Counts the watched ad and saves the game state right away.
        m_dataController.playerData.totalDoubleSoulsAdsWatched++;
        m_dataController.SaveGameState();
	}

	private void OnDoubleSoulsSkipped(RewardedAdNetwork p_rewardedAdNetwork, AdPlacement p_adLocation)
	{
		m_adsController.RewardedAdCompleted -= OnDoubleSouls;
		m_adsController.RewardedAdSkipped -= OnDoubleSoulsSkipped;

		if (m_continueScreen)
		{
			// A skipped ad still closes the popup and hides the button, so the offer is gone
			// without any doubling.
			m_continueScreen.soulsDoubled = false;
			m_continueScreen.m_doubleSoulsPopup.close();
			m_continueScreen.m_doubleSoulsButton.gameObject.SetActive(false);
		}
	}

	public void OnExitButton()
	{
		GameState gameState = m_gameController.gameState;

        // The run totals are paid out first, then zeroed, so the game state saved below holds no
        // amounts left to pay.
        m_economyController.giveSoulCurrency(gameState.totalSoulsCollected, "gameplay");
        m_economyController.giveEcoplasmCurrency(gameState.totalEctoplasmCollected, "gameplay");

        gameState.totalSoulsCollected = 0;
        gameState.totalEctoplasmCollected = 0;

        gameState.showCompleteScreen = false; 

        // Outside CC mode the run may carry on, so the state is prepared for continuing. hp and
        // maxHp are set to the player's max health, armor is kept, treasures are regenerated, the
        // per-run flags are cleared and the mode is switched to HARD_MODE.
        if (!m_continueScreen.isCCMode)
        {
	        if (m_gameController.player != null)
	        {
	            m_gameController.gameState.maxHp = m_gameController.player.health.maxHealth;
	            m_gameController.gameState.hp = m_gameController.player.health.maxHealth;
	            m_gameController.gameState.shp = m_gameController.player.health.currentArmor;
	        }
	        else
	        {
	            // Without a player object, hp is restored from the stored maxHp instead.
	            m_gameController.gameState.hp = m_gameController.gameState.maxHp;
	        }

	        m_gameController.gameState.valid = true;
	        m_gameController.gameState.generateNewTreasures = true;
	        m_gameController.gameState.usedSoulDoubler = false;
	        m_gameController.gameState.doubledSoulsUsingAds = false;
	        m_gameController.gameState.finishedLevelUp = false;
	        m_gameController.gameState.gameMode = GameMode.HARD_MODE;
        }

        // Both saves finish before any transition coroutine starts.
        m_dataController.SaveGameState();

        m_dataController.playerData.totalRunsCompleted += 1;
        m_dataController.Save();

        // In CC mode, exit always goes to flashlight select and no popup is offered.
        if (!m_continueScreen.isCCMode)
			m_gameController.StartCoroutine(AskToContinue());
		else
			m_gameController.StartCoroutine(TransitionToFlashlightScreen());
	}

	private IEnumerator AskToContinue()
	{
		// Reset on every call so that an answer from an earlier popup can't end the wait at once.
		hasAnsweredCCPopup = false;
		continueToCC = false;

		ContinueToCCPopup popup = m_viewController.open<ContinueToCCPopup>(ViewDefinition.CONTINUE_TO_CC_POP);
		popup.Confirm += OnConfirmToCCMode;
		popup.Deny += OnDenyToCCMode;

		// Waits one frame at a time until Confirm or Deny sets the flag.
		while (!hasAnsweredCCPopup)
			yield return null;

		popup.Confirm -= OnConfirmToCCMode;
		popup.Deny -= OnDenyToCCMode;

		if (continueToCC)
		{
			// The complete view is hidden rather than closed, so TransitionToCCMode can still
			// reach its masks.
			TomUtils.SetActive(m_continueScreen, false);
			m_gameController.StartCoroutine(TransitionToCCMode());
		}
		else
		{
			// Declining discards the state prepared in OnExitButton before leaving.
			m_gameController.ResetGameState();
			m_gameController.StartCoroutine(TransitionToFlashlightScreen());
		}

		// Runs right after the next transition coroutine has been started, not after it has
		// finished.
		m_viewController.close(ViewDefinition.CONTINUE_TO_CC_POP);
	}

	private void OnConfirmToCCMode()
	{
		hasAnsweredCCPopup = true;
		continueToCC = true;
	}

	private void OnDenyToCCMode()
	{
		hasAnsweredCCPopup = true;
		continueToCC = false;
	}

	private IEnumerator TransitionToCCMode()
	{
		// Saves again so the state prepared in OnExitButton is stored before the scene is torn
		// down.
		m_dataController.SaveGameState();

		m_continueScreen.m_circleMask.SetActive(false);
		m_continueScreen.m_lightMask.SetActive(false);

		// The 1.5 second wait outlasts the fade call's 1 second argument, so the screen is covered
		// before the views close and the scene unloads.
		m_effectsController.ScreenFadeFront(Color.black, 1f, 1f);
		yield return new WaitForSeconds(1.5f);

		m_viewController.close(ViewDefinition.GAME_HUD);
		m_viewController.close(ViewDefinition.GAME_COMPLETE);

		// The Game scene is found by name and unloaded only if it is loaded; yielding on the async
		// operation waits until the unload ends.
		Scene scene = SceneManager.GetSceneByName("Game");

		if (scene.isLoaded)
			yield return SceneManager.UnloadSceneAsync(scene);

		// The fade back out starts just before the state change.
		m_effectsController.ScreenFadeFront(Color.black, 0f, 1f);
		m_stateController.changeState(StateDefinition.INTRO_CC_CUTSCENE);
	}

	private IEnumerator TransitionToFlashlightScreen()
	{
		m_continueScreen.m_circleMask.SetActive(false);
        m_continueScreen.m_lightMask.SetActive(false);

		// Raises the transition canvas's sort order, closes the transition toward the exit button,
		// and waits out its 0.5 seconds.
		m_transitionController.setCanvasOrder(1000);
		m_transitionController.animateCloseOnUIElement(TomUtils.getRect(m_continueScreen.m_exitButton).position, 0.5f);
		yield return new WaitForSeconds(0.5f);

		// The active scene is preferred when it is Game. Otherwise Game is looked up by name, and
		// only a warning is logged if it isn't loaded.
		Scene scene = SceneManager.GetActiveScene();

		if (!string.IsNullOrEmpty(scene.name) && scene.name.Equals("Game"))
			yield return SceneManager.UnloadSceneAsync(scene);
		else
		{
			scene = SceneManager.GetSceneByName("Game");

			if (scene.isLoaded)
				yield return SceneManager.UnloadSceneAsync(scene);
			else
				DebugConsole.LogWarning("Game scene isn't loaded!");
		}

		m_transitionController.open(Vector2.zero, 0.5f);
		m_viewController.close(ViewDefinition.GAME_HUD);

		// Closes whichever complete view enter opened, chosen by the same CC mode test.
		if (m_gameController.gameState.IsCCMode())
			m_viewController.close(ViewDefinition.GAME_COMPLETE_CC);
		else
			m_viewController.close(ViewDefinition.GAME_COMPLETE);

		m_stateController.changeState(StateDefinition.FLASHLIGHT_SELECT);

		// Releases the assets and memory left by the unloaded scene after the state has changed.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	#endregion

	#region Share Screen
	private IEnumerator CreateShareImage()
	{
		m_continueScreen.showOverlay("CREATING SHARE IMAGE...");
		// Room index handed to the share controller: 6 by default, 13 in CC mode.
		int room = 6;

		if (m_gameController.gameState.IsCCMode())
			room = 13;
		
		// Waits for the share controller's coroutine, which leaves its result in m_shareTexture.
		yield return m_shareController.StartCoroutine(m_shareController.DownloadShareAndApplyImage(room));
		
		var shareImage = m_shareController.m_shareTexture;
		if (shareImage)
		{
			// Point-scales the texture to three times its size; for example, 320×180 becomes
			// 960×540.
			TextureScale.Point(shareImage, (shareImage.width) * 3, (shareImage.height) * 3);
			Sharing.ShareTexture2D(shareImage, "cnc-screen-share", "Playing Candies ’n Curses 🍭✌️ #candiesncurses @examplegamedev", "");
		}

		// Waits until the end of the frame before destroying the texture. The controller's
		// reference is then cleared so the destroyed texture isn't reused.
		yield return new WaitForEndOfFrame();

		if (shareImage) Object.DestroyImmediate(shareImage);
		
		m_shareController.m_shareTexture = null;
		m_continueScreen.hideOverlay();
	}
	#endregion
}
