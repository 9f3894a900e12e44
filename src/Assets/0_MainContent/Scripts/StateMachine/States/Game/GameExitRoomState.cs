/*
 * Walks the player through the current door, lets the player and the room finish their exit, then
 * closes the dark overlay on the door and restarts at GAME_START. Each step waits for the previous
 * one: the walk coroutine first, then the overlay's close time.
 */
using System.Collections;
using UnityEngine;

public class GameExitRoomState : CnCState
{
    public const float EXIT_ROOM_CLOSE_TIME = 0.5f;

    public GameExitRoomState() : base() { }

    #region State Lifecycle
    public override void enter()
    {
        m_controller.StartCoroutine(exitRoomAnimation());
    }
    #endregion

    private IEnumerator exitRoomAnimation()
    {
        Player player = m_gameController.player;
        Vector2 doorPosition = m_gameController.currentDoor.position;

        yield return m_gameController.StartCoroutine(player.playWalkThroughDoorAnimation(doorPosition));

        player.OnExitRoom();
        m_gameController.currentRoom.OnExitRoom();

        m_transitionController.close(doorPosition, EXIT_ROOM_CLOSE_TIME);
        // The wait matches the overlay's close time, so GAME_START begins once the screen is
        // covered.
        yield return new WaitForSeconds(EXIT_ROOM_CLOSE_TIME);

        player.playingAnimationFromOutside = false;
        m_stateController.changeState(StateDefinition.GAME_START);
    }
}
