/*
 * Runs normal play. It opens the HUD, lets entities update, and sends the pause button to
 * GAME_PAUSE. It switches to GAME_CONTINUE once health and armor are both at zero or below.
 */
using GameDataEditor;
using Solvavan9.Scripting.States;

public class GameUpdateState : CnCState
{
    private GameHud m_gameHud;

    private Player m_player;

    public override bool updateEntities
    {
        get { return true; }
    }

    public override void enter()
    {
        m_gameController = m_controller.GetController<GameController>();

        m_player = m_gameController.player;
        m_gameHud = m_viewController.open<GameHud>(ViewDefinition.GAME_HUD);
        // Subscribed in enter and removed in exit, so re-entering does not stack handlers.
        m_gameHud.pauseAction += OnPauseButton;
    }

    public override void exit()
    {
        m_gameHud.pauseAction -= OnPauseButton;
    }

    public override void update(float p_delta)
    {
        // Both values must be spent; a player with armor left keeps playing.
        if (m_player.health.currentHealth <= 0 && m_player.health.currentArmor <= 0)
        {
            m_stateController.changeState(StateDefinition.GAME_CONTINUE);
        }
    }

    private void OnPauseButton()
    {
        m_stateController.changeState(StateDefinition.GAME_PAUSE);
    }
}
