/*
 * Base for Ghost King states; it casts the boss once so subclasses use GhostKing members directly.
 */
using UnityEngine;
using DG.Tweening;
using Tom.AudioCore;

public class GhostKingBossState : BossState
{
	protected GhostKing m_ghostKing;
	public GhostKingBossState(BossEntity p_boss):base(p_boss)
	{
		m_ghostKing = (GhostKing)m_boss;
	}
}
