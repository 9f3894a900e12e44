/*
 * When entered, it clears the baron's current image state, damages every baron image that is still
 * active, and hands control to the boss-dead game state.
 */
using UnityEngine;
using DG.Tweening;
using Tom.AudioCore;

public class GhostBaronDeathState : GhostBaronState
{
	public GhostBaronDeathState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		m_baron.img.currentState = GhostBaronImage.State.NONE;
		for(int i = 0; i < m_baron.m_baronImages.Count; i++)
		{
			if(m_baron.m_baronImages[i].isActive())
				m_baron.m_baronImages[i].damage(true);
		}

		m_stateController.changeState(StateDefinition.GAME_BOSS_DEAD_CC);
	}
}
