/*
 * Death for non-CC bosses. After the death animation it spawns the boss key and waits KEY_WAIT. It
 * then jumps the key over KEY_JUMP_DURATION while opening the door, and finally ends the boss and
 * returns to GAME_UPDATE.
 */
using UnityEngine;

public class BossKeyDeathState : BossState
{
	public const float KEY_WAIT = 1f;
	public const float KEY_JUMP_DURATION = 4f;

	private Key m_key;
	private float m_timer;
	private bool m_keySpawned;
	private bool m_keyIsJumping;

	public BossKeyDeathState(BossEntity p_boss) : base(p_boss) { }

	public override void enter()
	{
		m_keySpawned = false;
		m_keyIsJumping = false;
		m_timer = KEY_WAIT;

		m_boss.damager.active = false;
		m_boss.hitBox.active = false;

		m_effectsController.ScreenFlash(3, default(Color));
		m_effectsController.ScreenTremble(2, 1f);
		AudioController.Play("GhostKing-Death");

		m_boss.animator.Play("death", OnDeathAnimationEnd);
	}

	private void OnDeathAnimationEnd()
	{
		m_boss.animator.gameObject.SetActive(false);
		m_key = m_gameController.currentRoom.Spawn<Key>(EntityType.UNDEFINED, "BossKey", false, true);
		m_key.position = m_boss.keySpawnPosition;
		m_keySpawned = true;
		AudioController.Play("Key_Spawn");
	}

	public override void update(float p_delta)
	{
		// Nothing runs until the animation callback has spawned the key.
		if (!m_keySpawned)
			return;

		m_timer -= p_delta;
		if (!m_keyIsJumping && m_timer <= 0f)
		{
			m_keyIsJumping = true;
			m_timer = KEY_JUMP_DURATION;
			m_key.jumpToPosition(KEY_JUMP_DURATION);
			// The door opens as the jump starts, not when it ends.
			m_gameController.makeDoorAvailable();
		}
		else if (m_keyIsJumping && m_timer <= 0f)
		{
			m_keySpawned = false;
			m_boss.OnDeathEnd();
			m_stateController.changeState(StateDefinition.GAME_UPDATE);
			// Destroyed last, after OnDeathEnd has reported the boss to the room.
			m_boss.destroy();
		}
	}
}
