/*
 * Shows the pause screen and reacts to its four buttons. Handlers are attached in enter and
 * removed in exit, since the cached state is entered again on each pause. Play resumes through a
 * countdown; restart and exit reset the run, close the overlay and views, unload the "Game" scene,
 * then change state.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GamePauseState : CnCState
{
    public const float CLOSE_TIME = 0.5f;

    private PauseScreen m_pauseScreen;

    public GamePauseState() : base() { }

    #region State Lifecycle
    public override void enter()
    {
        m_pauseScreen = m_viewController.open<PauseScreen>(ViewDefinition.PAUSE_SCREEN);
        // Without the matching removals in exit, a second pause would run each handler twice.
        m_pauseScreen.playAction += OnPlay;
        m_pauseScreen.settingsAction += OnSettings;
        m_pauseScreen.restartAction += OnRestart;
        m_pauseScreen.exitAction += OnExit;
    }

    public override void exit()
    {
        m_pauseScreen.playAction -= OnPlay;
        m_pauseScreen.settingsAction -= OnSettings;
        m_pauseScreen.restartAction -= OnRestart;
        m_pauseScreen.exitAction -= OnExit;
    }
    #endregion

    #region Event Handling/Reactions
    private void OnPlay()
    {
        m_viewController.getView<GameHud>(ViewDefinition.GAME_HUD).OnUnpause();
        m_viewController.close(ViewDefinition.PAUSE_SCREEN);
        m_controller.StartCoroutine(changeStateAfterClose(StateDefinition.GAME_COUNT_DOWN));
    }

    private void OnSettings()
    {
        // Settings opens on top of the pause screen without a state change.
        m_viewController.open<SettingsScreen>(ViewDefinition.SETTINGS);
    }

    private void OnRestart()
    {
        m_gameController.ResetGameState();
        closeGameViews();
        m_controller.StartCoroutine(changeStateAfterClose(StateDefinition.GAME_START));
    }

    private void OnExit()
    {
        GameState gameState = m_gameController.gameState;

        // The run's totals are read and paid out before ResetGameState runs.
        m_economyController.giveSoulCurrency(gameState.totalSoulsCollected, "gameplay");
        m_economyController.giveEcoplasmCurrency(gameState.totalEctoplasmCollected, "gameplay");

        m_gameController.ResetGameState();
        m_dataController.playerData.totalRunsCompleted += 1;
        m_dataController.Save();

        closeGameViews();
        m_controller.StartCoroutine(changeStateAfterClose(StateDefinition.FLASHLIGHT_SELECT));
    }
    #endregion

    private void closeGameViews()
    {
        // The overlay closes over CLOSE_TIME, the same time changeStateAfterClose waits, so the
        // next state starts once the screen is dark.
        m_transitionController.close(Vector2.zero, CLOSE_TIME);
        m_viewController.close(ViewDefinition.PAUSE_SCREEN);
        m_viewController.close(ViewDefinition.GAME_HUD);
    }

    private IEnumerator changeStateAfterClose(StateDefinition p_state)
    {
        yield return new WaitForSeconds(CLOSE_TIME);
        // Only a restart or exit unloads the "Game" scene; resuming keeps the run's objects.
        if (p_state != StateDefinition.GAME_COUNT_DOWN)
            yield return SceneManager.UnloadSceneAsync("Game");
        m_stateController.changeState(p_state);
    }
}
