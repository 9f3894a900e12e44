/*
 * Offers to load or reset saved progress. Loading restores the game state, marks speedrun invalid,
 * and routes to continue, complete, or the game, checked in that order. A missing save falls back
 * to reset, which clears state and goes to FLASHLIGHT_SELECT.
 */
using Solvavan9.Scripting.States;
using UnityEngine;
using System.Collections;

public class LoadGameProgress : CnCState
{
    private GameProgressPopup popup;

    public override void enter()
    {
        popup = m_viewController.open<GameProgressPopup>(ViewDefinition.LOAD_PROGRESS_POPUP);
        popup.LoadProgress += OnLoadProgress;
        popup.ResetProgress += OnResetProgress;
    }

    private void OnLoadProgress ()
    {
        GameState state = m_dataController.GetGameProgress();

        // No saved state is treated the same as pressing reset.
        if (state == null) {
            OnResetProgress();
            return;
        }

        m_gameController.gameState = state;
        m_gameController.gameState.speedRunValid = false; //save/load disables speedrun
        // A save taken while dead takes priority over the complete screen. It is resumed through
        // the continue state, flagged as already revived using ads.
        if (m_gameController.gameState.dead)
        {
            m_gameController.gameState.playerRevivedUsingAds = true;
            m_gameController.StartCoroutine(TransitionToGameContinue());
        } else if (m_gameController.gameState.showCompleteScreen)
        {
            m_gameController.StartCoroutine(TransitionToGameComplete());
        }
        else
        {
            m_gameController.StartCoroutine(TransitionToGame());
        }        
    }

    private void OnResetProgress ()
    {
        m_gameController.ResetGameState();
        m_stateController.changeState(StateDefinition.FLASHLIGHT_SELECT);
    }

    IEnumerator TransitionToGame ()
    {
        float transitionDuration = 0.5f;
        m_transitionController.animateCloseOnUIElement(Vector2.zero, transitionDuration, 0f);
        yield return new WaitForSeconds(transitionDuration);

        m_stateController.changeState(StateDefinition.GAME_START);
    }

    /// <summary>
    /// Fades a front layer to full black over half a second and waits for it. It then starts the
    /// fade back to clear and changes state while that fade runs.
    /// </summary>
    IEnumerator TransitionToGameContinue()
    {
        m_effectsController.ScreenFadeFront(Color.black, 1.0f, 0.5f);

        yield return new WaitForSeconds(0.5f);

        m_effectsController.ScreenFadeFront(Color.black, 0f, 0.5f);

        m_stateController.changeState(StateDefinition.GAME_CONTINUE);
    }

    IEnumerator TransitionToGameComplete()
    {
        m_effectsController.ScreenFadeFront(Color.black, 1.0f, 0.5f);

        yield return new WaitForSeconds(0.5f);

        m_effectsController.ScreenFadeFront(Color.black, 0f, 0.5f);

        m_stateController.changeState(StateDefinition.GAME_COMPLETE);
    }
}
