/*
 * Handles the screen shown after the player dies. enter starts Intro, which waits for the player
 * to settle, plays the death transition and opens the continue view; when the game state asks for
 * a revive on death, Intro goes straight to Outro instead. update watches the view until it
 * reports FINISHED, then starts Outro once, guarded by the exiting flag. Outro revives the player,
 * reopens the transition and returns to GAME_UPDATE. The view's buttons lead to an ad revive,
 * double souls, leaderboard, achievements, share and exit. Exit pays out currency, resets the game
 * state and goes back to flashlight select.
 */
using EasyMobile;
using GameDataEditor;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameContinueState : CnCState
{
    /// <summary>
    /// Cleared in enter and set by update when it starts Outro, so Outro starts at most once from
    /// update per entry.
    /// </summary>
    private bool exiting;

    public EffectsController m_effects;
    /// <summary>
    /// Opened by Intro; update returns early while it is null.
    /// </summary>
    public ContinueScreen m_continueScreen;

	public GameContinueState() : base() { }

	#region State Lifecycle
	public override void enter()
    {
        Advertising.GrantDataPrivacyConsent();

        exiting = false;

        m_gameController = m_controller.GetController<GameController>();
        m_effects = m_controller.GetController<EffectsController>();
        m_effects.StopAllScreenEffects();

        m_gameController.StartCoroutine(Intro());
    }

    public override void update(float p_delta)
    {
        if (m_continueScreen == null)
            return;

        // Checked every frame. The first frame in FINISHED starts Outro, and later frames return
        // early on exiting.
        if (m_continueScreen.m_currentState == ContinueScreen.State.FINISHED)
        {
            if (exiting)
                return;

            exiting = true;

            m_gameController.StartCoroutine(Outro());
        }
    }

    public override void exit()
    {
        base.exit();
    }
	#endregion

	#region Continue Screen Flow
	private IEnumerator Intro()
    {
        Player player = m_gameController.player;

        if (player != null)
        {
            // Waits until the player is grounded with no pending input, then one extra frame,
            // before the death sequence begins.
            while (!player.character.Grounded || player.IsInputPending)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForEndOfFrame();

            player.setToMidGround(sortInFront: false);

            var room = m_gameController.currentRoom as NormalRoom;
            // The cast yields null for rooms that aren't a NormalRoom, which skips the fade.
            // Entities fade only when no revive on death is pending.
            if (room && !m_gameController.gameState.reviveOnDeath)
                room.FadeAllSpawnedEntities(0.5f);

            // Waits for the length of the player's current animation before going on.
            yield return new WaitForSeconds(player.animator.GetCurrentAnimationLength());

            // Player revived through soul-doubler
            if (m_gameController.gameState.reviveOnDeath)
            {
                // The revive runs inside this coroutine through Outro, so no continue view is
                // opened on this path.
                yield return m_gameController.StartCoroutine(Outro());
                yield break;
            }

            // Closes onto the death position over 1 second, waits 1.5 seconds, then closes without
            // reset over 0.5 seconds and waits that out.
            m_transitionController.close(player.m_deathPosition.position, 1f, 48f);

            yield return new WaitForSeconds(1.5f);

            m_transitionController.closeNoReset(player.m_deathPosition.position, 0.5f);

            yield return new WaitForSeconds(0.5f);

            player.setToDefaultLayer(sortInFront: false);
            m_effects.RemoveBlendMode();
        }

        // With no player, the whole death sequence is skipped and the view opens right away.
        m_continueScreen = m_viewController.open<ContinueScreen>(ViewDefinition.CONTINUE);

        // Hides the ad revive button once an ad revive has been used in this game state.
        if (m_gameController.gameState.playerRevivedUsingAds)
            m_continueScreen.m_reviveWithRewardedAdsButton.gameObject.SetActive(false);

		addListeners();

		// Removes the black overlay a quarter second after the view opens.
		yield return new WaitForSeconds(0.25f);

        m_effects.DisableBlackOverlay();
	}

	private IEnumerator Outro()
	{
        // With a view, the overlay is set up and listeners come off before the view closes.
        // Without one, a blend-mode fade is played instead.
        if (m_continueScreen)
        {
			m_transitionController.setupOverlay();
            removeListeners();
            m_viewController.close(ViewDefinition.CONTINUE);
        }
        else
        {
            m_effectsController.BlendModeFade(ColorUtils.ToColor("#3c2f88"), BlendModes.BlendMode.Exclusion, 1f, 0f, 1f);
        }

        // Call the OnRevive of the player.
        Player player = m_gameController.player;
        player.setToForeground(sortInFront: false);
        player.revive();

        // Fixed 4.23 second wait for the revive, rather than reading the animation's length.
        float animLength = 4.23f;
        yield return new WaitForSeconds(animLength);

        // Only the normal path reopens the transition on the player. reviveOnDeath is then
        // cleared, so the next death goes through the full screen.
        if (!m_gameController.gameState.reviveOnDeath)
        {
			m_transitionController.open(player.m_pivot.position, 1f);
            yield return new WaitForSeconds(1f);
        }

        m_gameController.gameState.reviveOnDeath = false;

        m_effects.DisableBlackOverlay();
        player.setToDefaultLayer(sortInFront: false);
        // The room's revive hook runs before the state switches back to gameplay.
        m_gameController.currentRoom.OnPlayerRevived();
        m_stateController.changeState(StateDefinition.GAME_UPDATE);
    }
	#endregion

	#region Event Handling/Reactions
	private void addListeners()
	{
		m_continueScreen.reviveWithRewardedAd += OnReviveWithRewardedAdsButton;
		m_continueScreen.doubleSouls += OnDoubleSoulsButton;
		m_continueScreen.leaderboard += OnLeaderBoardButton;
		m_continueScreen.achievements += OnAchivementsButton;
		m_continueScreen.exit += OnExitButton;
        m_continueScreen.share += OnShareButton;
	}

	private void removeListeners()
	{
		// The guard lets Outro and the button handlers call this whether or not the view exists.
		if (!m_continueScreen)
			return;

		m_continueScreen.reviveWithRewardedAd -= OnReviveWithRewardedAdsButton;
		m_continueScreen.doubleSouls -= OnDoubleSoulsButton;
		m_continueScreen.leaderboard -= OnLeaderBoardButton;
		m_continueScreen.achievements -= OnAchivementsButton;
		m_continueScreen.exit -= OnExitButton;
        m_continueScreen.share -= OnShareButton;
	}

	public void Revive()
	{
        var room = m_gameController.currentRoom as NormalRoom;
        // Needs the current room to be a NormalRoom, because the cast result is used directly.
        room.DespawnAll();

		m_effects.RemoveBlendMode();
		m_continueScreen.revive();
    }

    public void OnReviveWithRewardedAdsButton()
    {
        // Listeners come off first, so the view's buttons no longer reach this state after this
        // press.
        removeListeners();

        // With ads removed, the revive happens at once; otherwise it waits for one of the ad
        // callbacks.
        if (m_dataController.playerData.adsRemoved)
        {
            Revive();
        }
        else
        {
            m_adsController.RewardedAdCompleted += RevivedWithRewardedAdComplete;
            m_adsController.RewardedAdSkipped += RevivedWithRewardedAdSkipped;
            m_adsController.ShowRewardedAd();
        }

        // Set as soon as the button is pressed, whatever the ad result, so Intro hides this button
        // on the next death.
        m_gameController.gameState.playerRevivedUsingAds = true;
	}

	private void RevivedWithRewardedAdComplete(RewardedAdNetwork p_rewardedAdNetwork, AdPlacement p_adLocation)
    {
		m_adsController.RewardedAdCompleted -= RevivedWithRewardedAdComplete;
		m_adsController.RewardedAdSkipped -= RevivedWithRewardedAdSkipped;

        // Counts the watched revive ad; no save is made here, unlike in OnDoubleSouls.
        m_dataController.playerData.totalReviveAdsWatched++;

        Revive();
	}

	private void RevivedWithRewardedAdSkipped(RewardedAdNetwork p_rewardedAdNetwork, AdPlacement p_adLocation)
    {
		m_adsController.RewardedAdCompleted -= RevivedWithRewardedAdComplete;
		m_adsController.RewardedAdSkipped -= RevivedWithRewardedAdSkipped;

		// A skipped ad hands control back to the view's own skip handling.
		m_continueScreen.OnRewardedAdSkipped();
	}

    public void OnDoubleSoulsButton()
    {
		// Hidden at once, before any ad result, so the offer can't be taken twice.
		if (m_continueScreen)
			TomUtils.SetActive(m_continueScreen.m_doubleSoulsButton, false);

		m_adsController.RewardedAdCompleted += OnDoubleSouls;
		m_adsController.RewardedAdSkipped += OnDoubleSoulsSkipped;
		m_adsController.ShowRewardedAd();
	}

	private void OnDoubleSouls(RewardedAdNetwork p_rewardedAdNetwork, AdPlacement p_adLocation)
	{
		m_adsController.RewardedAdCompleted -= OnDoubleSouls;
		m_adsController.RewardedAdSkipped -= OnDoubleSoulsSkipped;

		// The view may be gone by the time the ad returns. Only the UI updates are guarded; the
		// counter and the save still run.
		if (m_continueScreen)
		{
			m_continueScreen.m_soulsDoubled = true;
			m_continueScreen.m_doubleSoulsPopup.close();
			m_continueScreen.m_doubleSoulsButton.gameObject.SetActive(false);
		}

        m_dataController.playerData.totalDoubleSoulsAdsWatched++;
        m_dataController.SaveGameState();
	}

	private void OnDoubleSoulsSkipped(RewardedAdNetwork p_rewardedAdNetwork, AdPlacement p_adLocation)
	{
		m_adsController.RewardedAdCompleted -= OnDoubleSouls;
		m_adsController.RewardedAdSkipped -= OnDoubleSoulsSkipped;

		if (m_continueScreen)
		{
			// A skip still closes the popup and hides the button, without doubling.
			m_continueScreen.m_soulsDoubled = false;
			m_continueScreen.m_doubleSoulsPopup.close();
			m_continueScreen.m_doubleSoulsButton.gameObject.SetActive(false);
		}
	}

	public void OnLeaderBoardButton()
    {
        GameServices.ShowLeaderboardUI();
    }

    public void OnAchivementsButton()
    {
        GameServices.ShowAchievementsUI();
    }

    public void OnShareButton()
    {
        m_gameController.StartCoroutine(createShareImage());
    }

    private IEnumerator createShareImage()
    {
        m_continueScreen.showOverlay("CREATING SHARE IMAGE...");

        // Maps the current boss room to the share controller's room index: 0 to 5 for the first
        // six rooms and 7 to 12 for the CC rooms. Any room not listed keeps 0.
        int room = 0;
		if (m_gameController.gameState.GetCurrentBossRoom() == GDEItemKeys.Room_HauntedRoom)
            room = 0;
		else if (m_gameController.gameState.GetCurrentBossRoom() == GDEItemKeys.Room_HellRoom)
            room = 1;
		else if (m_gameController.gameState.GetCurrentBossRoom() == GDEItemKeys.Room_UndeadRoom)
            room = 2;
		else if (m_gameController.gameState.GetCurrentBossRoom() == GDEItemKeys.Room_GooeyRoom)
            room = 3;
		else if (m_gameController.gameState.GetCurrentBossRoom() == GDEItemKeys.Room_PumpkinRoom)
			room = 4;
		else if (m_gameController.gameState.GetCurrentBossRoom() == GDEItemKeys.Room_EvilRoom)
			room = 5;
		else if (m_gameController.gameState.GetCurrentBossRoom() == GDEItemKeys.Room_HallsOfSorrowCC)
			room = 7;
		else if (m_gameController.gameState.GetCurrentBossRoom() == GDEItemKeys.Room_EmberCellarCC)
            room = 8;
		else if (m_gameController.gameState.GetCurrentBossRoom() == GDEItemKeys.Room_UndeadLibraryCC)
            room = 9;
		else if (m_gameController.gameState.GetCurrentBossRoom() == GDEItemKeys.Room_DinetteOfDoomCC)
            room = 10;
		else if (m_gameController.gameState.GetCurrentBossRoom() == GDEItemKeys.Room_BotanicalBallroomCC)
            room = 11;
		else if (m_gameController.gameState.GetCurrentBossRoom() == GDEItemKeys.Room_ShudderShadeStudyCC)
            room = 12;

        // Waits for the share controller, which leaves its result in m_shareTexture.
        yield return m_shareController.StartCoroutine(m_shareController.DownloadShareAndApplyImage(room));

        var shareImage = m_shareController.m_shareTexture;
        if (shareImage)
        {
            // Triples each side with point sampling; for example, 320×180 becomes 960×540.
            TextureScale.Point(shareImage, (shareImage.width) * 3, (shareImage.height) * 3);
            Sharing.ShareTexture2D(shareImage, "cnc-screen-share", "Playing Candies ’n Curses 🍭✌️ #candiesncurses @examplegamedev", "");
        }

        // Waits until the end of the frame before destroying the texture, then clears the
        // controller's reference so the destroyed texture isn't reused.
        yield return new WaitForEndOfFrame();

        if (shareImage) Object.DestroyImmediate(shareImage);

        m_shareController.m_shareTexture = null;

        m_continueScreen.hideOverlay();
    }

	public void OnExitButton()
	{
		// Listeners come off first, so no later button press reaches this state during the exit.
		removeListeners();

        GameState gameState = m_gameController.gameState;

        m_economyController.giveSoulCurrency(gameState.totalSoulsCollected, "gameplay");
        m_economyController.giveEcoplasmCurrency(gameState.totalEctoplasmCollected, "gameplay");

        // Exit here always resets the game state. StartCoroutine runs the transition up to its
        // first wait before Save is called.
        m_gameController.ResetGameState();
        m_dataController.playerData.totalRunsCompleted += 1;
        m_gameController.StartCoroutine(TransitionToFlashlightScreen());
        m_dataController.Save();
	}

	private IEnumerator TransitionToFlashlightScreen()
	{
		// Only the circle mask is hidden before the closing transition.
		m_continueScreen.m_circleMask.gameObject.SetActive(false);

		// Raises the transition canvas's sort order, closes toward the exit button, and waits out
		// its 0.5 seconds.
		m_transitionController.setCanvasOrder(1000);
		m_transitionController.animateCloseOnUIElement(TomUtils.getRect(m_continueScreen.m_exitButton).position, 0.5f);
		yield return new WaitForSeconds(0.5f);

		// The active scene is preferred when it is Game. Otherwise Game is looked up by name, and
		// a warning is logged if it isn't loaded.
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
		m_viewController.close(ViewDefinition.CONTINUE);
		m_stateController.changeState(StateDefinition.FLASHLIGHT_SELECT);

		// Releases the assets and memory left by the unloaded scene after the state has changed.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	#endregion
}
