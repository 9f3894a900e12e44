/*
 * Pause after the Ghost King is hit: every image is disabled and fades out over one second. The
 * state then resumes whichever attack AttackWithGhostsState chooses.
 */
using UnityEngine;
using DG.Tweening;

public class GhostKingDamagedState : GhostKingBossState
{
	private float m_duration;
	private float m_timer;
	public GhostKingDamagedState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		m_duration = 1f;
		m_timer = m_duration;

		for(int i = 0; i < m_ghostKing.ghostImages.Count; i++)
		{
			GhostKingImage ghost = m_ghostKing.ghostImages[i];
			ghost.setDamageData(false, false);
			ghost.spriteRenderer.DOFade(0f, m_duration);
		}

		ApplicationController appController = Singleton<ApplicationController>.Instance;
		m_effectsController = appController.GetController<EffectsController>();
	}

	public override void update(float p_delta)
	{
		m_timer -= p_delta;
		if(m_timer <= 0)
		{
			// Reading nextState may reset the shared attack counter, so a hit on the second sweep
			// leads on to the spawn attack.
			m_ghostKing.changeState(((AttackWithGhostsState)m_ghostKing.getState(GhostKing.State.ATTACK_WITH_GHOSTS)).nextState);
		}
	}
}
