using System;
using System.Collections;
using UnityEngine;

public class BossEntity : EnemyEntity
{
	public string humanName;				// what the boss turns back into once defeated (revealed by GameBossDeathCCState)
	public bool isCCBoss;
	public bool healthBarFilledManual;		// the intro shows and fills the boss health bar itself
	public Transform m_keySpawnPoint;

	[HideInInspector]
	public bool finishedIntro;

	private bool m_deathPending;

	public override EntityType EntityType { get { return EntityType.BOSS; } }

	// the incoming state does not update the entities
	public bool updateIntro
	{
		get { return m_overrideUpdate; }
		set { m_overrideUpdate = value; }
	}

	public virtual Vector2 keySpawnPosition
	{
		get { return m_keySpawnPoint ? (Vector2)m_keySpawnPoint.position : position; }
	}

	public override void initialize()
	{
		base.initialize();

		m_spawnsPickups = false;
		m_deathPending = false;
		finishedIntro = false;
	}

	// called by the room right after spawning; the game waits in GAME_BOSS_INCOMING until finishedIntro
	public virtual void playIntro()
	{
		finishedIntro = false;
	}

	public BossState getState(Enum p_state)
	{
		EntityState state;
		m_states.TryGetValue(p_state, out state);
		return state as BossState;
	}

	protected override void Update()
	{
		base.Update();

		if (m_deathPending)
		{
			// a boss that does not hand itself to GAME_BOSS_DEAD_CC within OnDeath dies through GAME_BOSS_DEAD
			m_deathPending = false;
			if (m_stateController.currentState != StateDefinition.GAME_BOSS_DEAD &&
				m_stateController.currentState != StateDefinition.GAME_BOSS_DEAD_CC)
			{
				m_stateController.changeState(StateDefinition.GAME_BOSS_DEAD);
			}
		}
	}

	public override void OnDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
		base.OnDamaged(p_damageInfo, p_entity);

		if (m_gameHud)
		{
			m_gameHud.updateBossHealth();
		}
	}

	public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
	{
		if (m_dying || killed)
		{
			return;
		}
		m_dying = true;

		if (p_damageInfo != null)
		{
			OnDefeated(p_entity);
		}

		if (m_gameHud)
		{
			m_gameHud.updateBossHealth();
		}

		updateIntro = false;
		m_deathPending = true;
	}

	// Played by GameBossDeathCCState before the screen fades to white.
	public virtual IEnumerator PlayPreDeathSequence()
	{
		m_effectsController.ScreenFlash(3, default(Color));
		m_effectsController.ScreenTremble(2, 1f);
		yield return new WaitForSeconds(1f);
	}

	public virtual void OnDeathSequenceFadedToWhite()
	{
		if (m_animator)
		{
			m_animator.gameObject.SetActive(true);
		}
	}

	public virtual void OnDeathEnd()
	{
		updateIntro = false;

		if (m_gameHud)
		{
			m_gameHud.m_bossHealthView.gameObject.SetActive(false);
		}

		NormalRoom room = m_gameController.currentRoom as NormalRoom;
		if (room)
		{
			room.OnBossDestroyed(this);
		}
	}
}
