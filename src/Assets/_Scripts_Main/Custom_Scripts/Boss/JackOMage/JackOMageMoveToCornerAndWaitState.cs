/*
 * Teleports Jack out, then after a one-second delay brings back only his head at x = ±1.8 on floor
 * 0, spinning and hittable. If the head lasts ten seconds, it despawns and the vine attack
 * resumes. Animation callbacks set the flags that update polls, so the steps run in order:
 * teleport, delay, head spawn, wait. A vine barrier is laid on floor 1 once if the player drops
 * below it.
 */
using UnityEngine;
using DG.Tweening;
using Tom.AudioCore;

public class JackOMageMoveToCornerAndWaitState : JackOMageBossState
{

	private bool spawnedVine;
	private bool m_isWaiting, teleporting;
	private float teleportTimer;
	private float m_waitTimer;
	public const float TELEPORT_DELAY = 1f;
	public const float WAIT_TIME = 10f;
	public JackOMageMoveToCornerAndWaitState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		m_jack.despawnVineBarriers();
		m_isWaiting = false;
		teleporting = false;
		m_waitTimer = 0;
		spawnedVine = false;
		AudioController.Play("GhostKing-Disappear");
		m_jack.animator.Play("teleport", OnAfterTeleport);
	}

	private void OnAfterTeleport()
	{
		m_jack.setInvincible(false);
		// Parks the body out of view while the delay runs.
		m_jack.position = new Vector2(0f, -100f);
		teleporting = true;
		teleportTimer = 0f;
	}

	private void OnTeleportDelay()
	{
		// 1 puts the head at x = -1.8 and 0 at x = 1.8.
		int randomInt = Random.Range(0,2);
		float xPos = randomInt > 0 ? -1.8f : 1.8f;
		float yPos = m_gameController.currentRoom.getFloorYPos(0);
		m_jack.position = new Vector2(xPos, yPos);
		m_jack.spriteRenderer.gameObject.SetActive(false);
		m_jack.head.gameObject.SetActive(true);
		AudioController.Play("GhostKing-Reappear");
		m_jack.head.Play("spawn", OnSpawn);

	}

	private void OnSpawn()
	{
		m_isWaiting = true;
		// The head becomes hittable only after its spawn animation ends.
		m_jack.headHitBox.active = true;
		m_jack.head.Play("spin");
	}

	public override void update(float p_delta)
	{

		if(teleporting)
		{
			teleportTimer += p_delta;
			if(teleportTimer >= TELEPORT_DELAY)
			{
				teleporting = false;
				OnTeleportDelay();
			}
		}

		if(m_isWaiting)
		{
			m_waitTimer += p_delta;
			if(m_waitTimer >= WAIT_TIME)
			{
				// Clearing the flag first means the despawn starts once.
				m_isWaiting = false;
				cancelToVineAttack();
			}
		}

		if(!spawnedVine)
		{
			if(m_gameController.player.position.y < m_gameController.currentRoom.getFloorYPos(1) - 0.5f)
			{
				spawnedVine = true;
				TiledVine tiledVine = m_gameController.currentRoom.Spawn<TiledVine>(EntityType.UNDEFINED, "TiledVine", false, true);
				tiledVine.despawnAfterTime = false;
				tiledVine.spawnOnFloor(1);
				m_jack.vineBarriers.Add(tiledVine);
			}
		}
	}

	private void cancelToVineAttack()
	{
		// The head stops taking hits before its despawn animation plays.
		m_jack.headHitBox.active = false;
		m_jack.head.Play("despawn", OnDespawn);
	}

	private void OnDespawn()
	{
		m_jack.head.gameObject.SetActive(false);
		m_jack.changeState(JackOMage.State.VINE_ATTACK);
	}
}
