/*
 * Drives the Ghost King's charge: each ghost image sweeps across to the opposite side on its own
 * floor until one image is hit or all of them arrive. A hit sends the boss to the damaged or
 * destroyed state. Arrival routes through nextState. GhostKingDamagedState reads the same
 * property, so the attack counter in this instance decides what follows both paths.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Tom.AudioCore;

public class AttackWithGhostsState : GhostKingBossState
{
	public int m_attackCount;
	private float m_speed;
	private List<Vector2> m_endPositions;
	/// <summary>
	/// Reading this property changes state. After two sweeps it resets the counter and picks the
	/// spawn-ghosts attack; a count of 1 gives show positions, and 2 gives spawn ghosts with a
	/// reset to 0.
	/// </summary>
	public GhostKing.State nextState 
	{ 
		get
		{
			if(m_attackCount >= 2)
			{
				m_attackCount = 0;
				return GhostKing.State.ATTACK_SPAWN_GHOSTS;
			}
			else
			{
				return GhostKing.State.SHOW_GHOST_POSITIONS;
			}
		} 
	}
	public AttackWithGhostsState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		// Counts sweeps across entries; only nextState resets it.
		m_attackCount++;
		m_ghostKing.damaged = false;
		m_endPositions = new List<Vector2>();
		m_speed = 10f;
		Vector2 endPos = Vector2.zero;

		for(int i = 0; i < m_ghostKing.ghostImages.Count; i++)
		{
			GhostKingImage ghost = m_ghostKing.ghostImages[i];
			ghost.setDamageData(true, true);
			ghost.setImageAlpha(1f);
			ghost.setAnimation("idle");
			// A ghost at x = 1.2 targets (-3, y), and one at x ≤ 0 targets (3, y), so every ghost
			// crosses the centre.
			endPos = new Vector2(ghost.position.x > 0 ? -3 : 3, ghost.position.y);
			m_endPositions.Add(endPos);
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
					if(m_ghostKing.health.currentHealth > 0)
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
			bool m_finishedMoving = true;
			for(int i = 0; i < m_endPositions.Count; i++)
			{
				GhostKingImage ghost = m_ghostKing.ghostImages[i];
				Vector2 endPos = m_endPositions[i];
				ghost.position = Vector2.MoveTowards(ghost.position, endPos, m_speed * p_delta);
				float dist = Vector2.Distance(ghost.position, endPos);
				// Within 1 unit of its target, a ghost stops dealing and taking damage.
				if(dist < 1)
				{
					ghost.setDamageData(false, false);
				}
				// MoveTowards lands exactly on endPos, so every distance reaches zero once all
				// ghosts arrive.
				m_finishedMoving = m_finishedMoving && dist < Mathf.Epsilon;
			}
			if(m_finishedMoving)
			{
				m_ghostKing.changeState(nextState);
			}
		}
	}

	public override void exit()
	{
		base.exit();
	}
}
