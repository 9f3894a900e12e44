/// <summary>
/// Freezes game time and shows the countdown view on entry. On exit it restores the time scale to
/// 1, tells the HUD to unpause and closes the countdown view.
/// </summary>
public class GameCountdownState : CnCState
{
    public GameCountdownState() : base() { }

    #region State Lifecycle
    public override void enter()
    {
        GameTime.timeScale = 0;

        m_viewController.open<GameCountdownScreen>(ViewDefinition.GAME_COUNT_DOWN);
    }

    public override void exit()
    {
        GameTime.timeScale = 1;

        GameHud gameHudView = m_viewController.getView<GameHud>(ViewDefinition.GAME_HUD);
        gameHudView.DoUnpauseAction();

        m_viewController.close(ViewDefinition.GAME_COUNT_DOWN);
    }
    #endregion
}
