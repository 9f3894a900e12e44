/*
 * Plays the Ghost King's death: a screen flash and tremble, the death animation, and then a boss
 * key spawns. One second after the key appears, it jumps for four seconds while the door becomes
 * available. When the jump ends, the boss finishes dying, the game returns to normal update and
 * the boss is destroyed.
 */
using UnityEngine;
using DG.Tweening;
using Tom.AudioCore;

public class GhostKingDeathState : GhostKingBossState
{
	private Key m_key;
	private float m_duration, m_timer;
	private float m_keyJumpDuration, m_keyJumpTimer;
	private bool m_keyIsJumping, m_startKeyUpdate;

	public GhostKingDeathState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		m_duration = 1f;
		m_keyJumpDuration = 4f;
		m_keyJumpTimer = 0f;
		m_keyIsJumping = false;
		m_timer = m_duration;
		m_startKeyUpdate = false;
		m_effectsController.ScreenFlash(3, default(Color));
		m_effectsController.ScreenTremble(2, 1f);
		AudioController.Play("GhostKing-Death");
		m_ghostKing.realGhost.animator.Play("death", ()=>
		{
			m_key = m_gameController.currentRoom.Spawn<Key>(EntityType.UNDEFINED, "BossKey", false, true);
			m_key.position = m_ghostKing.keySpawnPosition;
			// Update does nothing until this callback sets the flag, so both timers start only
			// once the key exists.
			m_startKeyUpdate = true;
			AudioController.Play("Key_Spawn");
		});
		for(int i = 0; i < m_ghostKing.ghostImages.Count; i++)
		{
			GhostKingImage ghost = m_ghostKing.ghostImages[i];
			ghost.setDamageData(false, false);
			if(ghost.health.invincible)
			{
				ghost.animateAlpha(0f, m_duration);
			}
		}
	}

	public override void update(float p_delta)
	{
		if(m_startKeyUpdate)
		{
			m_timer -= p_delta;
			// m_keyIsJumping ensures the jump and the door opening happen once.
			if(m_timer <= 0 && !m_keyIsJumping)
			{
				m_keyIsJumping = true;
				m_keyJumpTimer = m_keyJumpDuration;
				m_key.jumpToPosition(m_keyJumpDuration);
				m_gameController.makeDoorAvailable();
			}

			if(m_keyIsJumping)
			{
				m_keyJumpTimer -= p_delta;
				// OnDeathEnd and the game state change run before destroy, while the boss object
				// still exists.
				if(m_keyJumpTimer <= 0)
				{
					m_ghostKing.OnDeathEnd();
					m_stateController.changeState(StateDefinition.GAME_UPDATE);
					m_ghostKing.destroy();
				}
			}
		}
	}
}
