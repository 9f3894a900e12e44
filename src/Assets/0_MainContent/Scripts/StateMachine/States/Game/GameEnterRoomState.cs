/*
 * Builds a room and plays the player's entry into it. enter clears the pools and screen effects,
 * starts enterRoomAnimation and tells the time controller the room has started. The coroutine
 * creates the room, player and entrance and waits for the room to load before saving a checkpoint.
 * It then opens the transition around the player and opens the HUD while the player plays the
 * entry animation. Until the gameplay tutorial is done, it also spawns three ghosts and an NPC,
 * hides the HUD and ends in TUTORIAL_GAMEPLAY; otherwise it starts the room and switches to
 * GAME_UPDATE.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameEnterRoomState : CnCState
{
	/// <summary>
	/// Seconds waited after the HUD opens before the player's pre-start animations.
	/// </summary>
	public const float ENTER_ROOM_DELAY = 2f;

	/// <summary>
	/// Filled only while the gameplay tutorial is unfinished, and read only on that same path at
	/// the end of the coroutine.
	/// </summary>
	private List<Ghost> m_tutorialGhosts;

	public GameEnterRoomState() : base() { }

    #region State Lifecycle
    public override void enter()
    {
        // Pools are cleared before the coroutine creates the new room's entities.
        PoolController.ClearAllPools();
        m_effectsController.StopAllScreenEffects();

        m_controller.StartCoroutine(enterRoomAnimation());
        m_timeController.OnRoomStart();
    }

    /// <summary>
    /// Three ghosts around the point: one 1 unit above, and two 1 unit to either side and 0.25 up,
    /// the left one mirrored. For example, point (0, 0) gives (0, 1), (1, 0.25) and (-1, 0.25).
    /// </summary>
    private void spawnTutorialGhosts(Vector2 p_point)
	{
		m_tutorialGhosts = new List<Ghost>();

		Ghost g = m_gameController.currentRoom.Spawn<Ghost>(EntityType.ENEMY, "Ghost");
		g.position = new Vector2(p_point.x, p_point.y + 1);
		g.m_stayInPlace = true;
		g.sortingLayer = "UI";
		m_tutorialGhosts.Add(g);

		g = m_gameController.currentRoom.Spawn<Ghost>(EntityType.ENEMY, "Ghost");
		g.position = new Vector2(p_point.x + 1, p_point.y + 0.25f);
		g.m_stayInPlace = true;
		g.sortingLayer = "UI";
		m_tutorialGhosts.Add(g);

		g = m_gameController.currentRoom.Spawn<Ghost>(EntityType.ENEMY, "Ghost");
		g.position = new Vector2(p_point.x - 1, p_point.y + 0.25f);
		g.m_stayInPlace = true;
		g.scaleX = -1;
		g.sortingLayer = "UI";
		m_tutorialGhosts.Add(g);
	}

	public override void update(float p_delta)
    {
        // Shows the flashlight while enter-room is on frame 26; the animation's completion
        // callback also shows it.
        if (m_gameController.player && m_gameController.player.animator.CurrentAnimationName.Equals("enter-room") && m_gameController.player.animator.CurrentFrame == 26)
            m_gameController.player.showFlashlight();
	}
    #endregion

    #region New Extended Via State Machine Logic
    private IEnumerator enterRoomAnimation()
    {
        m_transitionController.m_canvas.sortingLayerName = "UI";

        // Create the room.
        Room room = m_gameController.createRoom();

        // Create the player.
        Player player = m_gameController.createPlayer();

        // Create the entrace
        Transform entrance = m_gameController.createEntranceDoor();

        // Layer and sort order are set here and again after the reveal.
        player.setToDefaultLayer(sortInFront: true);
        player.setSortingOrder(5);

        // Load the assets and objects of the room.
        yield return m_gameController.StartCoroutine(room.Load());
        // The checkpoint is saved only after the room's load has finished.
        m_gameController.SaveCheckpoint();

        m_gameController.MeetFriends();


		// Generate everything that needs to happen when the player enters the room
		if (room != null && room is TreasureRoom)
        {
            TreasureRoom tRoom = room as TreasureRoom;
            tRoom.GenerateTreasures();
            tRoom.CreateNPC();
        }

        SpriteAnimation entranceAnimator = null;
        // The entrance may be missing. The door sound and the open and close animations run only
        // when it has a SpriteAnimation child.
        if (entrance)
        {
			entranceAnimator = entrance.GetComponentInChildren<SpriteAnimation>();
            if (entranceAnimator)
            {
                AudioController.Play("Door-Open");
                entranceAnimator.Play("open");
            }
        }

		// Reveal the room.

		m_transitionController.openCircleInRadius(player.m_pivot.position, 0.3f, 100);

        // Play the enter room animation
        player.setToDefaultLayer(sortInFront: true);
        player.setSortingOrder(5);
        player.facingDireciton = 1;
		player.cancelInvincibility();
        player.hideFlashlight();

		// Once back into the room, reset the player to idle
		player.animator.Play("enter-room", (System.Action)(() => {
            if (!m_dataController.playerData.tutorialData.tutorialCharmFinished)
            {
				player.animator.Play("boss-scared");
            }
            else 
            {
                player.animator.Play("idle");
            }

            player.showFlashlight();
        }));

        GameHud gameHud = m_viewController.open<GameHud>(ViewDefinition.GAME_HUD);
        gameHud.OnEnterRoom();

        // While the gameplay tutorial is unfinished, tutorial entities are spawned and the HUD is
        // hidden and made non-interactive.
        if (!m_dataController.playerData.tutorialData.tutorialGameplayFinished)
		{
			// spawn the tutorial Ghosts
			spawnTutorialGhosts(player.position);

            // spawn the tutorial Bunber
            Bunber g = room.Spawn<Bunber>(EntityType.NPC, "Bunber");
            g.position = new Vector2(1.5f, room.getFloorYPos(2));
            g.scaleX = 1;

            gameHud.alpha = 0;
            gameHud.interactable = false;
        }

        // Play the OnAwake method in the room.
        room.OnAwake();

        yield return new WaitForSeconds(ENTER_ROOM_DELAY);

        // Play the player's animations before the room starts.
        yield return m_gameController.StartCoroutine(player.playAnimationsBeforeRoomStarts());

        // Wait after the door starts closing. Adding the later 2 − 0.48 = 1.52 seconds gives 2
        // seconds before OnGameStart.
        float closeTime = 0.48f;
        if (entranceAnimator)
            entranceAnimator.Play("close");

		m_transitionController.openNoReset(player.m_pivot.position, 0.5f);

		player.OnEnterRoom();

		if (!m_dataController.playerData.tutorialData.tutorialGameplayFinished)
		{
            player.playingAnimationFromOutside = true;
		}

		yield return new WaitForSeconds(closeTime);

        if (entranceAnimator)
        {
            SpriteRenderer c = entranceAnimator.GetComponent<SpriteRenderer>();
            // The door sprite fades over 1 second and is destroyed when the fade completes;
            // meanwhile the coroutine keeps going.
            c.DOFade(0, 1).OnComplete(() =>
            {
                Object.Destroy(entrance.gameObject);
            });
        }

		yield return new WaitForSeconds(2f - closeTime);

        player.OnGameStart();

        // After the tutorial, the room starts and gameplay begins. Otherwise the ghosts fade out
        // and the tutorial state takes over without room.OnStart being called here.
        if (m_dataController.playerData.tutorialData.tutorialGameplayFinished)
        {
			room.OnStart();
			m_stateController.changeState(StateDefinition.GAME_UPDATE);
        }
        else
		{
			player.playingAnimationFromOutside = false;

            for (int i = 0; i < m_tutorialGhosts.Count; i++)
            {
                m_tutorialGhosts[i].fadeOut(0.5f);
            }

            m_stateController.changeState(StateDefinition.TUTORIAL_GAMEPLAY);
		}
    }
    #endregion
}
