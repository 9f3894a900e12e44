/*
 * Runs Jack's vine attack as a cycle of teleport, wait, appear beside the player, point and spawn
 * a vine, repeated until no attacks remain; then it switches to MOVE_TO_CORNER_AND_WAIT. update
 * drives the wait timer and fires the vine partway through the point clip, and OnPointFinished
 * counts attacks down and starts the next teleport.
 */
using UnityEngine;

public class JackOMageVineAttackState : JackOMageBossState
{
	public const float DELAY_BEFORE_SPAWN = 1f;
	public const int ATTACKS = 3;
	public const int POINT_VINE_FRAME = 6;

	private int m_pendingAttacks;
	private float m_timer;
	private bool m_waitingToSpawn;
	private bool m_spawnedVine;

	public JackOMageVineAttackState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		m_jack.setInvincible(true);
		m_jack.despawnVineBarriers();
		// At or below half health Jack attacks 4 times, otherwise 3; with a max of 20, a current
		// health of 10 gives 4.
		m_pendingAttacks = m_jack.health.currentHealth <= m_jack.health.maxHealth * 0.5f ? ATTACKS + 1 : ATTACKS;
		m_waitingToSpawn = false;

		// If the sprite object is hidden, the teleport clip is skipped and the wait starts at
		// once.
		if (!m_jack.spriteRenderer.gameObject.activeSelf)
		{
			m_jack.spriteRenderer.gameObject.SetActive(true);
			OnAfterTeleport();
		}
		else
		{
			AudioController.Play("GhostKing-Disappear");
			m_jack.animator.Play(JackAnimations.teleport, OnAfterTeleport);
		}
	}

	private void OnAfterTeleport()
	{
		// Parks Jack far below the room while the spawn delay runs.
		m_jack.position = new Vector2(0f, -100f);
		m_timer = DELAY_BEFORE_SPAWN;
		m_waitingToSpawn = true;
		m_spawnedVine = false;
	}

	private void spawnNextToPlayer()
	{
		Player player = m_gameController.player;
		// Appears on the opposite side from the player; a player at x 2 puts Jack at -1.5 with
		// scaleX -1.
		float xPos = player.position.x > 0 ? -1.5f : 1.5f;
		m_jack.scaleX = xPos > 0 ? 1 : -1;
		m_jack.position = new Vector2(xPos, m_gameController.currentRoom.getFloorYPos(player.getFloor()));

		AudioController.Play("Jack-NormalAttack");
		m_jack.animator.Play(JackAnimations.spawnInvincible, () => { m_jack.animator.Play("point", OnPointFinished); });
	}

	public override void update(float p_delta)
	{
		if (m_waitingToSpawn)
		{
			m_timer -= p_delta;
			if (m_timer <= 0f)
			{
				m_waitingToSpawn = false;
				spawnNextToPlayer();
			}
			return;
		}

		// Spawns exactly one vine per point, once the point clip reaches frame 6; OnAfterTeleport
		// re-arms the flag.
		if (!m_spawnedVine && m_jack.animator.CurrentAnimationName.Equals("point") && m_jack.animator.CurrentFrame >= POINT_VINE_FRAME)
		{
			m_spawnedVine = true;
			spawnVine();
		}
	}

	private void spawnVine()
	{
		GiantVine vine = m_gameController.currentRoom.Spawn<GiantVine>(EntityType.UNDEFINED, "GiantVineCCH");
		// The vine goes 2.5 units out on Jack's own side and faces away from the centre.
		float xPos = m_jack.position.x > 0 ? 2.5f : -2.5f;
		vine.scaleX = xPos > 0 ? 1 : -1;
		vine.position = new Vector2(xPos, m_gameController.currentRoom.getFloorYPos(m_jack.getFloor()));
		vine.moveOutDelay = 0.5f;
		vine.startBurst();
	}

	private void OnPointFinished()
	{
		// When the count hits zero the state ends; otherwise Jack teleports and the wait starts
		// again.
		m_pendingAttacks--;
		if (m_pendingAttacks <= 0)
		{
			m_jack.changeState(JackOMage.State.MOVE_TO_CORNER_AND_WAIT);
		}
		else
		{
			AudioController.Play("GhostKing-Disappear");
			m_jack.animator.Play(JackAnimations.teleport, OnAfterTeleport);
		}
	}
}
