/*
 * Runs the Ghost King's summoning attack. Only the real ghost shows, placed at the centre on a
 * random floor, and it spawns ordinary Ghost enemies one at a time in a ring around itself. Higher
 * health means fewer summons. A hit on the king sends it to the damaged or destroyed state.
 * Otherwise, once every summon has spawned and one more delay passes, it moves on to showing ghost
 * positions.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Tom.AudioCore;

public class GhostKingAttackSpawnGhostsState : GhostKingBossState
{
	public int[] m_ghostCounts = new int[]{2,3,4};
	public float m_spawnDelay, m_spawnTimer;
	public int m_spawnCount, m_ghostCount;
	public List<Transform> m_ghosts;
	public GhostKingAttackSpawnGhostsState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		m_spawnCount = 0;
		m_spawnDelay = 0.5f;
		m_spawnTimer = 0f;

		// Health tiers: full health gives 2 summons, at least half gives 3, and below half gives
		// 4; with max 10 and current 5, the count is 3.
		if(m_ghostKing.health.currentHealth >= m_ghostKing.health.maxHealth)
		{
			m_ghostCount = m_ghostCounts[0];
		}
		else if(m_ghostKing.health.currentHealth >= m_ghostKing.health.maxHealth * 0.5f)
		{
			m_ghostCount = m_ghostCounts[1];
		}
		else
		{
			m_ghostCount = m_ghostCounts[2];
		}

		for(int i = 0; i < m_ghostKing.ghostImages.Count; i++)
		{
			m_ghostKing.ghostImages[i].damager.active = false;

			if(m_ghostKing.ghostImages[i] != m_ghostKing.realGhost)
			{
				m_ghostKing.ghostImages[i].setImageAlpha(0);
			}
			else
			{
				m_ghostKing.ghostImages[i].setDamageData(false, true);
				// Random.Range with int bounds returns 0 or 1, so floor 1 and floor 2 are equally
				// likely.
				m_ghostKing.ghostImages[i].position = new Vector2(0, Random.Range(0,2) > 0 ? m_ghostKing.getFloorHeight(2) : m_ghostKing.getFloorHeight(1));
				m_ghostKing.ghostImages[i].animateAlpha(0, 1f, 0.5f);
				DOVirtual.DelayedCall(0.3f, ()=>
				{
					AudioController.Play("GhostKing-Laugh");
				});
				m_ghostKing.ghostImages[i].animator.Play("laugh");
			}
		}
	}

	public override void update(float p_delta)
	{
		if(m_ghostKing.damaged)
		{

			for(int i = 0; i < m_ghostKing.ghostImages.Count; i++)
			{
				GhostKingImage ghost = m_ghostKing.ghostImages[i];
				ghost.setDamageData(false,false);
				if(ghost == m_ghostKing.realGhost)
				{
					if(m_ghostKing.health.currentHealth <= 0)
					{
						ghost.setAnimation("death");
					}
					else
					{
						ghost.setAnimation("damaged");
					}
				}
				else
				{
					ghost.setAnimation("explode");
				}
			}

			m_ghostKing.damaged = false;
			if(m_ghostKing.health.currentHealth <= 0)
			m_ghostKing.changeState(GhostKing.State.GHOST_KING_DESTROYED);
			else
			m_ghostKing.changeState(GhostKing.State.GHOST_KING_DAMAGED);
		}
		else
		{
			m_spawnTimer += p_delta;
			if(m_spawnTimer >= m_spawnDelay)
			{
				// This check runs before spawning, so after the last summon the state waits one
				// more full delay before leaving.
				if(m_spawnCount >= m_ghostCount)
				{
					m_ghostKing.changeState(GhostKing.State.SHOW_GHOST_POSITIONS);
					return;
				}

				m_spawnTimer = 0;
				AudioController.Play("GhostKing-Reappear");
				// Summon k of n sits at its own angle on a circle of radius 1.5 around the real
				// ghost.
				float angle = TomUtils.GetCircleAngle(m_ghostCount, m_spawnCount);
				Vector2 pos = TomUtils.GetCirclePointXY(m_ghostKing.realGhost.position, 1.5f, angle);
				Ghost ghost = m_gameController.currentRoom.Spawn<Ghost>(
					EntityType.ENEMY,
					GameDataEditor.GDEItemKeys.Bestiary_Ghost, true, true);
				ghost.position = pos;
				m_spawnCount++;
			}

			// These steps repeat on each frame between the last summon and the state change: they
			// hide the fakes, disable damagers and fade the real ghost out.
			if(m_spawnCount >= m_ghostCount)
			{
				for(int i = 0; i < m_ghostKing.ghostImages.Count; i++)
				{
					m_ghostKing.ghostImages[i].damager.active = false;

					if(m_ghostKing.ghostImages[i] != m_ghostKing.realGhost)
					{
						m_ghostKing.ghostImages[i].setImageAlpha(0);
					}
					else
					{
						m_ghostKing.ghostImages[i].setDamageData(false, false);
					}
				}
				m_ghostKing.realGhost.animateAlpha(1f, 0f, 0.5f);
			}
		}
	}
}
