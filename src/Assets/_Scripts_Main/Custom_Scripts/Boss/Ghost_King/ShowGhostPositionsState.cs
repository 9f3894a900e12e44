/*
 * Shuffles the Ghost King's images onto random sides and ascending floors, then reveals them one
 * by one, flagging the real one. Once every image reports it has finished showing, the charge
 * attack starts.
 */
using UnityEngine;
using DG.Tweening;

public class ShowGhostPositionsState : GhostKingBossState
{
	public ShowGhostPositionsState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		for(int j = 0; j < m_ghostKing.ghostImages.Count; j++)
		{
			GhostKingImage ghost = m_ghostKing.ghostImages[j];
			ghost.setDamageData(false,false);
			ghost.setAnimation("idle");
		}
		m_ghostKing.randomizeGhostImages();

		// The reveal interval grows with remaining health and is clamped to 0.5–2 s; health 5
		// gives 0.7 s, and health 1 gives 0.3, raised to 0.5 s.
		float spawnTime = Mathf.Clamp((0.2f + ((float)m_ghostKing.health.currentHealth * 0.1f)), 0.5f, 2f);
		bool rightGhost = false;
		int height = 0;
		for(int i = 0; i < m_ghostKing.ghostImages.Count; i++)
		{
			GhostKingImage ghost = m_ghostKing.ghostImages[i];

			// Height is rerolled until it first comes up 1, then stays 1. Floors i or i + 1
			// therefore stay distinct, for example 0, 1, 3, 4.
			if(!rightGhost)
			{
				height = Random.Range(0, 2);
			}
			if(height > 0)
				rightGhost = true;

			float xPos = Random.Range(0,2) > 0 ? 2 : -2;
			float yPos = m_ghostKing.getFloorHeight(i + height);

			ghost.localPosition = new Vector2(xPos, yPos);
			// Image i is revealed after (i + 1) × interval, so the reveals are staggered.
			ghost.showGhostPosition((i + 1) * spawnTime, spawnTime, ghost == m_ghostKing.realGhost);
		}
	}

	public override void update(float p_delta)
	{
		bool finishedShowingPosition = true;
		for(int i = 0; i < m_ghostKing.ghostImages.Count; i++)
		{
			finishedShowingPosition = finishedShowingPosition && m_ghostKing.ghostImages[i].finishedShowingPosition;
		}

		if(finishedShowingPosition)
		{
			m_ghostKing.changeState(GhostKing.State.ATTACK_WITH_GHOSTS);
		}
	}
}
