/*
 * Plays the boss intro. Enter holds the player in a scared animation, starts the pre-boss music
 * and despawns the room's contents. Update keeps forcing that animation until the boss reports its
 * intro finished, then sets the player running and returns to normal play.
 */
using UnityEngine;

public class GameBossIncoming : CnCState 
{
	private Player m_player;
	private BossEntity m_boss;
	private NormalRoom m_room;

	public GameBossIncoming() {}

	public override void enter ()
	{
		m_player = m_gameController.player;
		m_player.cancelInvincibility();
		
		m_player.playingAnimationFromOutside = true;
		m_player.animator.Play("boss-scared");

		m_room = m_gameController.currentRoom as NormalRoom;
		m_boss = m_room.boss;
		
		m_room.PlayPreBossMusic();
		AudioController.PauseMusic(2.0f);
		
		m_room.DespawnAll();
	}

	public override void update (float p_delta)
	{
		if(m_player.animator.CurrentAnimationName.Equals("boss-scared") == false)
		{
			m_player.animator.Play("boss-scared");
		}
		
		if (m_boss.finishedIntro)
		{
			m_player.playingAnimationFromOutside = false;
			m_player.animator.Play("run");
			m_stateController.changeState(StateDefinition.GAME_UPDATE);
		}
	}
}
