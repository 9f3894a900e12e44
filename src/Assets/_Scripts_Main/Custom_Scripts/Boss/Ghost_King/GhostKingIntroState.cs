/*
 * Introduces the Ghost King fight. Only the real ghost is visible at first, laughing, with its hit
 * and damage boxes off. After two seconds the screen trembles, the boss health bar appears and
 * fills, and the two fakes fade in and slide sideways. Chained delayed calls then fade every image
 * and, 2.6 s after the reveal, mark the intro finished and switch to showing ghost positions.
 */
using UnityEngine;
using DG.Tweening;
using Tom.AudioCore;

public class GhostKingIntroState : GhostKingBossState
{
	private float m_timeUntilFakesRevealed, m_timer;
	/// <summary>
	/// Guards the reveal so it runs once; enter leaves this flag unchanged.
	/// </summary>
	private bool m_isRevealed;
	public GhostKingIntroState(BossEntity p_boss):base(p_boss){}

	public override void enter()
	{
		m_ghostKing.updateIntro = true;
		m_timer = 0;
		m_timeUntilFakesRevealed = 2f;
		for(int i = 0; i < m_ghostKing.ghostImages.Count; i++)
		{
			m_ghostKing.ghostImages[i].damager.active = false;
			m_ghostKing.ghostImages[i].hitBox.active = false;

			if(m_ghostKing.ghostImages[i] != m_ghostKing.realGhost)
			{
				m_ghostKing.ghostImages[i].setImageAlpha(0);
			}
			else
			{
				m_ghostKing.ghostImages[i].setImageAlpha(1f);
				m_ghostKing.ghostImages[i].animator.Play("laugh");
				DOVirtual.DelayedCall(0.3f, ()=>
				{
					AudioController.Play("GhostKing-Laugh_Long");
				});
			}
		}
	}

	public override void update(float p_delta)
	{
		m_timer += p_delta;
		if(m_timer >= m_timeUntilFakesRevealed && !m_isRevealed)
		{
			m_effectsController.ScreenTremble(5, 1f);
			m_isRevealed = true;
			m_ghostKing.gameHud.m_bossHealthView.setInvincibility(false);
			m_ghostKing.gameHud.m_bossHealthView.gameObject.SetActive(true);
			m_ghostKing.gameHud.m_bossHealthView.animateFill();

			// Uses fakeGhosts[0] and [1], which slide to x = -1.5 and x = 1.5 on their current
			// floors.
			GhostKingImage m_leftGhost = m_ghostKing.fakeGhosts[0];
			m_leftGhost.animator.Play("laugh");
			m_leftGhost.animateAlpha(0f, 0.8f, 1f);
			m_leftGhost.transform.DOMove(new Vector2(-1.5f, m_leftGhost.position.y), 1f);
			GhostKingImage m_rightGhost = m_ghostKing.fakeGhosts[1];
			m_rightGhost.animator.Play("laugh");
			m_rightGhost.animateAlpha(0f, 0.8f, 1f);
			m_rightGhost.transform.DOMove(new Vector2(1.5f, m_rightGhost.position.y), 1);
			DOVirtual.DelayedCall(0.5f, m_gameController.currentRoom.PlayBossMusic);
			// Timeline after the reveal: boss music at 0.5 s, every image fades at 2 s, and the
			// state changes at 2.6 s.
			DOVirtual.DelayedCall(2f, ()=>
			{
				for(int i = 0; i < m_ghostKing.ghostImages.Count; i++)
				{
					m_ghostKing.ghostImages[i].animateAlpha(0f, 0.5f);
				}

				DOVirtual.DelayedCall(0.6f, ()=>
				{
					m_ghostKing.finishedIntro = true;
					m_ghostKing.updateIntro = false;
					m_ghostKing.changeState(GhostKing.State.SHOW_GHOST_POSITIONS);
				});
			});


		}
	}

	/// <summary>
	/// Whatever fades ran, exit leaves the fakes hidden and the real ghost fully visible and
	/// laughing.
	/// </summary>
	public override void exit()
	{
		for(int i = 0; i < m_ghostKing.ghostImages.Count; i++)
		{
			if(m_ghostKing.ghostImages[i] != m_ghostKing.realGhost)
			{
				m_ghostKing.ghostImages[i].setImageAlpha(0);
			}
			else
			{
				m_ghostKing.ghostImages[i].setImageAlpha(1f);
				m_ghostKing.ghostImages[i].animator.Play("laugh");
			}
		}
	}
}
