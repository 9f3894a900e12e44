/*
 * After Jack's head is hit, the head plays its damaged animation and his body reappears at child 0
 * of a random bomb formation on his current side. Frame 3 of summon-bombs starts spawning one
 * pumpkin bomb per remaining formation point. Frame 38 makes Jack vulnerable and clears the vine
 * barriers. Five seconds after the last bomb, the bombs explode and the vine attack resumes. A
 * vine is laid on floor 1 if the player drops below it and no barrier exists.
 */
using UnityEngine;
using DG.Tweening;
using Tom.AudioCore;

public class JackOMageMoveToCornerAndSpawnBombsState : JackOMageBossState
{
	private const float BOMB_EXPLOSION_TIME = 5f;
	private const float PUMPKIN_SPAWN_DELAY = .06f;
	private Transform bombFormation;
	private bool summonBombs;
	private float currentBombSpawnTimer;
	private int bombSummonCount, currentBombCount;
	private bool tickCounter;
	private float waitTimer;
	private bool spawnedVine;
	public JackOMageMoveToCornerAndSpawnBombsState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		summonBombs = false;
		// The side comes from Jack's x before he moves: a positive x takes a right formation.
		bombFormation = (m_jack.position.x > 0) ? m_jack.bombFormations.getRandomRight() : m_jack.bombFormations.getRandomLeft();
		m_jack.headHitBox.active = false;
		m_jack.head.Play("damaged", OnJacksHeadDespawn);
		tickCounter = false;
		waitTimer = 0;
		spawnedVine = false;
		m_jack.setInvincible(true);
	}

	public override void update(float p_delta)
	{
		if(tickCounter)
		{
			waitTimer += p_delta;
			// Counts from the last spawn, matching each bomb's 5 s fuse.
			if(waitTimer >= BOMB_EXPLOSION_TIME)
			{
				m_jack.setInvincible(true);
				m_jack.explodeBombs();
				m_jack.changeState(JackOMage.State.VINE_ATTACK);
			}
		}

		if(m_jack.animator.CurrentAnimationName.Equals("summon-bombs"))
		{
			// The flag keeps the start from repeating while the frame stays at 3.
			if( m_jack.animator.CurrentFrame == 3 && !summonBombs)
			{
				startSpawnBombs();
			}

			else if(m_jack.animator.CurrentFrame == 38)
			{
				AudioController.Play("Jack-SpecialLaugh");
				m_jack.animator.Play("laugh-loop");
				m_jack.setInvincible(false);
				m_jack.despawnVineBarriers();
				spawnedVine = true;
			}
		}

		if(summonBombs)
		{
			currentBombSpawnTimer += p_delta;
			if(currentBombSpawnTimer >= PUMPKIN_SPAWN_DELAY)
			{
				Bomb bomb = m_gameController.currentRoom.Spawn<Bomb>(EntityType.UNDEFINED, "PumpkinBombNew", false, true);
				bomb.position = bombFormation.GetChild(currentBombCount).position;
				bomb.m_explosionTime = BOMB_EXPLOSION_TIME;
				m_jack.bombs.Add(bomb);
				currentBombCount++;
			}

			if(currentBombCount >= bombSummonCount)
			{
				tickCounter = true;
				summonBombs = false;
			}
		}

		// Runs only while no barrier exists and frame 38 has not yet fired.
		if(m_jack.vineBarriers.Count <= 0 && !spawnedVine)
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

	private void OnJacksHeadDespawn()
	{
		m_jack.head.gameObject.SetActive(false);
		m_jack.animator.gameObject.SetActive(true);
		// Jack stands on child 0, which is why bomb spawning starts at child 1.
		m_jack.position = bombFormation.GetChild(0).position;
		m_jack.scaleX = m_jack.position.x > 0 ? 1 : -1;
		AudioController.Play("GhostKing-Reappear");
		m_jack.animator.Play("spawn", OnJackSpawn);
	}

	private void OnJackSpawn()
	{
		m_jack.animator.Play("summon-bombs");
	}

	private void startSpawnBombs()
	{
		summonBombs = true;
		// With 5 children, bombs go to children 1–4; the preset timer lets the first one spawn on
		// the next update.
		currentBombCount = 1;
		currentBombSpawnTimer = PUMPKIN_SPAWN_DELAY;
		bombSummonCount = bombFormation.childCount;
	}
}
