/*
 * A boss driven by five states keyed by State. initialize sets its flags and image list and
 * registers every state before entering INTRO, so the states exist before that call. Any damage
 * switches to DAMAGED, and death switches to DEATH unless the game is already in
 * GAME_BOSS_DEAD_CC.
 */
using System.Collections.Generic;
using UnityEngine;

public class GhostBaron : BossEntity
{
	public enum State
	{
		INTRO,
		CHARGE_ATTACK,
		VULNERABLE,
		DAMAGED,
		DEATH
	}

	public const float FLOOR_OFFSET_Y = 0.5f;

	public GhostBaronImage img;

	[HideInInspector]
	public List<GhostBaronImage> m_baronImages;

	public override void initialize()
	{
		base.initialize();

		isCCBoss = true;
		healthBarFilledManual = true;
		m_baronImages = new List<GhostBaronImage>();
		img.initialize();

		m_states.Add(State.INTRO, new GhostBaronIntroState(this));
		m_states.Add(State.CHARGE_ATTACK, new GhostBaronChargeAttackState(this));
		m_states.Add(State.VULNERABLE, new GhostBaronVulnerableState(this));
		m_states.Add(State.DAMAGED, new GhostBaronDamagedState(this));
		m_states.Add(State.DEATH, new GhostBaronDeathState(this));

		changeState(State.INTRO);
	}

	public override List<EntityPrefabDependency> GetPrefabDependencies()
	{
		// Five pooled images cover the most that one charge attack spawns.
		return new List<EntityPrefabDependency>()
		{
			new EntityPrefabDependency("GhostBaronImage", 5)
		};
	}

	public float getFloorHeight(int p_floor)
	{
		// A floor at y 1.0 gives 1.5.
		return m_gameController.currentRoom.getFloorYPos(p_floor) + FLOOR_OFFSET_Y;
	}

	public override void OnDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
		base.OnDamaged(p_damageInfo, p_entity);
		changeState(State.DAMAGED);
	}

	public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
	{
		if (m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD_CC)
		{
			// Returning early skips base.OnDeath and a second move to DEATH.
			return;
		}

		base.OnDeath(p_damageInfo, p_entity);
		changeState(State.DEATH);
	}
}
