/*
 * Runs the Jack-o'-Mage boss: it owns the head sprite and its hit box, a shared bomb-formation
 * object, and lists of live bombs and vine barriers. initialize hooks HUD pause and player death
 * or revive into the animators and the current state, then registers six states and enters INTRO.
 * Hits either move a waiting boss into the bomb-spawning state or send it to DAMAGED. On death it
 * unhooks those events, clears bombs and vines, and enters DEATH.
 */
using System.Collections.Generic;
using UnityEngine;

public class JackOMage : BossEntity
{
	public enum State
	{
		INTRO,
		VINE_ATTACK,
		MOVE_TO_CORNER_AND_WAIT,
		MOVE_TO_CORNER_AND_SPAWN_BOMBS,
		DAMAGED,
		DEATH
	}

	public SpriteAnimation head;
	public GameObject m_pumpkinBombFormationsPrefab;

	[HideInInspector]
	public PumpkinBombFormations bombFormations;
	[HideInInspector]
	public HitBox headHitBox;
	[HideInInspector]
	public List<Bomb> bombs;
	[HideInInspector]
	public List<TiledVine> vineBarriers;

	public override void initialize()
	{
		base.initialize();

		healthBarFilledManual = true;

		// Player death is handled as a pause and revive as an unpause; all four handlers are
		// removed in OnDeath.
		m_gameHud.pauseAction += OnPause;
		m_gameHud.unpauseAction += OnUnPause;
		m_player.playerDeath += OnPause;
		m_player.playerRevive += OnUnPause;

		// The formations object is created only once and is reused if initialize runs again.
		if (!bombFormations)
		{
			GameObject formations = Instantiate(m_pumpkinBombFormationsPrefab);
			bombFormations = formations.GetComponent<PumpkinBombFormations>();
			bombFormations.transform.position = Vector2.zero;
		}

		// Passing true finds the hit box even while the head is inactive; head and hit box both
		// start off.
		headHitBox = head.GetComponentInChildren<HitBox>(true);
		headHitBox.initialize(this);
		headHitBox.active = false;
		head.gameObject.SetActive(false);

		bombs = new List<Bomb>();
		vineBarriers = new List<TiledVine>();

		m_states.Add(State.INTRO, new JackOMageIntroState(this));
		m_states.Add(State.VINE_ATTACK, new JackOMageVineAttackState(this));
		m_states.Add(State.MOVE_TO_CORNER_AND_WAIT, new JackOMageMoveToCornerAndWaitState(this));
		m_states.Add(State.MOVE_TO_CORNER_AND_SPAWN_BOMBS, new JackOMageMoveToCornerAndSpawnBombsState(this));
		m_states.Add(State.DAMAGED, new JackOMageDamagedState(this));
		m_states.Add(State.DEATH, new JackOMageDeathState(this));

		changeState(State.INTRO);
	}

	public override List<EntityPrefabDependency> GetPrefabDependencies()
	{
		return new List<EntityPrefabDependency>
		{
			new EntityPrefabDependency("GiantVineCCH", 3),
			new EntityPrefabDependency("TiledVine", 1),
			new EntityPrefabDependency("PumpkinBombNew", 8),
			new EntityPrefabDependency("BossKey", 1)
		};
	}

	public void explodeBombs()
	{
		for (int i = 0; i < bombs.Count; i++)
		{
			// Skips destroyed or inactive bombs; the list is cleared either way, so no stale
			// entries remain.
			if (bombs[i] != null && bombs[i].isActive())
			{
				bombs[i].explode();
			}
		}
		bombs.Clear();
	}

	public void despawnVineBarriers()
	{
		for (int i = 0; i < vineBarriers.Count; i++)
		{
			if (vineBarriers[i] && vineBarriers[i].isActive())
			{
				vineBarriers[i].despawn(true);
			}
		}
		vineBarriers.Clear();
	}

	public override void OnDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
		base.OnDamaged(p_damageInfo, p_entity);

		// A hit while the boss waits in a corner starts bomb spawning instead of the damaged
		// reaction.
		if (isState(State.MOVE_TO_CORNER_AND_WAIT))
		{
			changeState(State.MOVE_TO_CORNER_AND_SPAWN_BOMBS);
		}
		else
		{
			changeState(State.DAMAGED);
		}
	}

	public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
	{
		// Returns early in either boss-dead state, so the unhooking and cleanup run no further
		// once the game has moved there.
		if (m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD ||
			m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD_CC)
		{
			return;
		}

		m_gameHud.pauseAction -= OnPause;
		m_gameHud.unpauseAction -= OnUnPause;
		m_player.playerDeath -= OnPause;
		m_player.playerRevive -= OnUnPause;

		// Hides the head and shows the body animator again before the death state starts.
		head.gameObject.SetActive(false);
		m_animator.gameObject.SetActive(true);
		despawnVineBarriers();
		explodeBombs();

		base.OnDeath(p_damageInfo, p_entity);

		changeState(State.DEATH);
	}

	private void OnPause()
	{
		m_animator.paused = true;
		head.paused = true;
		// Forwards the pause to the current state, so m_currentState must have a registered state.
		m_states[m_currentState].OnPause();
	}

	private void OnUnPause()
	{
		m_animator.paused = false;
		head.paused = false;
		m_states[m_currentState].OnUnPause();
	}
}
