/*
 * Shows the level select menu and waits for play or back. Either button unhooks all handlers and
 * starts a half-second close transition centred on that button, run as a coroutine on the menu.
 * Play then goes to GAME_START, and back goes to FLASHLIGHT_SELECT.
 */
using Solvavan9.Scripting.States;
using UnityEngine;
using System.Collections;

public class LevelSelectState : CnCState
{
    private LevelSelectMenu m_levelSelectMenu;

    public override void enter()
    {
        m_levelSelectMenu = m_viewController.open<LevelSelectMenu>(ViewDefinition.LEVEL_SELECT);
        m_levelSelectMenu.playAction += OnPlayButton;
        m_levelSelectMenu.backAction += OnBackButton;
    }

    private void OnPlayButton()
    {
        // All handlers are removed before the transition starts, so further presses during the
        // half second reach nothing.
        m_levelSelectMenu.playAction -= OnPlayButton;
        m_levelSelectMenu.backAction -= OnBackButton;

        m_levelSelectMenu.removeListeners();

        m_levelSelectMenu.StartCoroutine(transitionToGame());
    }

    private void OnBackButton()
    {
        m_levelSelectMenu.playAction -= OnPlayButton;
        m_levelSelectMenu.backAction -= OnBackButton;

        m_levelSelectMenu.removeListeners();

        m_levelSelectMenu.StartCoroutine(transitionToFlashlightSelect());
    }

    /// <summary>
    /// Waits exactly the transition length before closing the view, so the state change happens
    /// once the close animation has had its full time.
    /// </summary>
    IEnumerator transitionToGame ()
    {
        float transitionDuration = 0.5f;
        m_transitionController.animateCloseOnUIElement(m_levelSelectMenu.m_playButton.getRect().position, transitionDuration, 0f);
        yield return new WaitForSeconds(transitionDuration);

        m_viewController.close(ViewDefinition.LEVEL_SELECT);
        m_stateController.changeState(StateDefinition.GAME_START);
    }

    IEnumerator transitionToFlashlightSelect()
    {
        float transitionDuration = 0.5f;
        m_transitionController.animateCloseOnUIElement(m_levelSelectMenu.m_backButton.getRect().position, transitionDuration, 0f);
        yield return new WaitForSeconds(transitionDuration);

        m_viewController.close(ViewDefinition.LEVEL_SELECT);
        m_stateController.changeState(StateDefinition.FLASHLIGHT_SELECT);
        // Only the back path reopens the transition after the state change, starting from the
        // screen origin.
        m_transitionController.open(Vector2.zero, transitionDuration);
    }
}
