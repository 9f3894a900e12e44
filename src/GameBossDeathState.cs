/*
 * Handles play after a boss is beaten. Enter clears the room, reports the win, advances the room
 * index and saves a checkpoint. Update then keeps ticking the boss, switching to the continue
 * state if the player has no health and no armor left.
 */
using UnityEngine;

public class GameBossDeathState : CnCState 
{
	
	private Player m_player;
	private BossEntity m_boss;

	public GameBossDeathState()
	{
	}

	public override void enter ()
	{
		base.enter();
		
		m_player = m_gameController.player;

		m_timeController.OnRoomFinished();

		NormalRoom room = m_gameController.currentRoom as NormalRoom;
		room.DestroyAllImmediate();
		m_boss = room.boss;
		
		m_gameController.player.OnBossDefeated();

		m_gameController.gameState.IncrementRoomIndex();

		// save checkpoint after advancing state
		m_gameController.SaveCheckpoint();
	}

	public override void update (float p_delta)
	{
		if(m_player.health.currentHealth <= 0 && m_player.health.currentArmor <= 0)
		{
			m_stateController.changeState(StateDefinition.GAME_CONTINUE);
			return;
		}

		if (m_boss)
		{
			m_boss.update(p_delta);
		}
	}

	public override void exit()
	{
		m_gameController.SaveCheckpoint();
	}
}
