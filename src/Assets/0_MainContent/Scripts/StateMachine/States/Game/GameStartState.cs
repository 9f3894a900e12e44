using UnityEngine.SceneManagement;

public class GameStartState : GameEnterRoomState
{
    public GameStartState() : base() { }

    #region State Lifecycle
    public override void enter()
    {
        // the run's objects (room, player, entities) belong to the "Game" scene, unloaded when the run ends
        if (!SceneManager.GetSceneByName("Game").isLoaded)
            SceneManager.SetActiveScene(SceneManager.CreateScene("Game"));

        // does nothing while the game state is a valid run (a loaded game or the next room)
        m_gameController.InitializeGame();
        m_gameController.GenerateTreasuresForRun();

        if (m_gameController.shouldResetSpeedRunTimer)
        {
            m_gameController.shouldResetSpeedRunTimer = false;
            m_timeController.OnRunStart();
        }

        m_viewController.open<GameHud>(ViewDefinition.GAME_HUD);

        base.enter();
    }
    #endregion
}
