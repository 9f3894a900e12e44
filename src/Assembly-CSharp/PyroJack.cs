/*
 * Boss controller built on a state machine. initialize registers state objects in m_states, spawns
 * the bomb formations, prepares a disabled head hit box and starts in INTRO. Later, nextState
 * cycles through VINE_ATTACK and VINE_ASSAULT, and damage switches to BOMB_MINES_ATTACK or
 * DAMAGED. The boss keeps its bombs, vine barriers and two wall vines in lists so they can be
 * exploded or removed, and passes pause and player death or revive on to its animators and current
 * state. OnDeath unhooks those events and clears everything it spawned.
 */
using System.Collections.Generic;
using UnityEngine;

public class PyroJack : BossEntity
{
	public enum State
	{
		INTRO = 0,
		MOVE_TO_CORNER_AND_WAIT = 1,
		BOMB_MINES_ATTACK = 2,
		MOVE_TO_CORNER_AND_SPAWN_BOMBS = 3,
		VINE_ATTACK = 4,
		VINE_ASSAULT = 5,
		DAMAGED = 6,
		DEATH = 7
	}

	public SpriteAnimation head;

	public SpriteAnimation hahaBubbleRight;

	public SpriteAnimation hahaBubbleLeft;

	public GameObject m_pumpkinBombFormationsPrefab;

	[HideInInspector]
	public PumpkinBombFormations bombFormations;

	[HideInInspector]
	public HitBox headHitBox;

	[HideInInspector]
	public List<Bomb> bombs;

	[HideInInspector]
	public int currentStateIndex;

	[HideInInspector]
	public List<State> stateQueue;

	[HideInInspector]
	public List<TiledVine> vineBarriers;

	[HideInInspector]
	public TiledVine[] vineWalls;

	public override void initialize()
	{
		base.initialize();
		currentStateIndex = 0;
		m_gameHud.pauseAction += OnPause;
		m_gameHud.unpauseAction += OnUnPause;
		m_player.playerDeath += OnPause;
		m_player.playerRevive += OnUnPause;
		stateQueue = new List<State>
		{
			State.VINE_ATTACK,
			State.VINE_ASSAULT
		};
		vineWalls = new TiledVine[2];
		hahaBubbleRight.gameObject.SetActive(false);
		GameObject gameObject = Object.Instantiate(m_pumpkinBombFormationsPrefab);
		bombFormations = gameObject.GetComponent<PumpkinBombFormations>();
		bombFormations.transform.position = Vector2.zero;
		headHitBox = head.GetComponentInChildren<HitBox>(true);
		headHitBox.initialize(this);
		headHitBox.active = false;
		bombs = new List<Bomb>();
		vineBarriers = new List<TiledVine>();
		m_states.Add(State.INTRO, new PyroJackIntroState(this));
		m_states.Add(State.VINE_ATTACK, new PyroJackVineTrickery(this));
		m_states.Add(State.MOVE_TO_CORNER_AND_WAIT, new PyroJackMoveToCornerAndWaitState(this));
		m_states.Add(State.BOMB_MINES_ATTACK, new PyroJackBombMineState(this));
		m_states.Add(State.VINE_ASSAULT, new PyroJackVineAssaultState(this));
		m_states.Add(State.DAMAGED, new PyroJackDamagedState(this));
		changeState(State.INTRO);
	}

	public override List<EntityPrefabDependency> GetPrefabDependencies()
	{
		return new List<EntityPrefabDependency>
		{
			new EntityPrefabDependency("EmberBomb", 4),
			new EntityPrefabDependency("GiantVineCCH", 3),
			new EntityPrefabDependency("FirePillarPumpkinBomb", 3),
			new EntityPrefabDependency("TiledVine", 1),
			new EntityPrefabDependency("PumpkinBombNew", 8)
		};
	}

	/// <summary>
	/// Enters the queued state, then moves the index on and wraps it. At index 1 it enters
	/// VINE_ASSAULT and resets the index to 0.
	/// </summary>
	public void nextState()
	{
		State state = stateQueue[currentStateIndex];
		currentStateIndex++;
		if (currentStateIndex >= stateQueue.Count)
		{
			currentStateIndex = 0;
		}
		changeState(state);
	}

	/// <summary>
	/// Only non-null, active bombs explode, but the list is cleared either way.
	/// </summary>
	public void explodeBombs()
	{
		for (int i = 0; i < bombs.Count; i++)
		{
			if (bombs[i] != null && bombs[i].isActive())
			{
				bombs[i].explode();
			}
		}
		bombs.Clear();
	}

	/// <summary>
	/// Removes the bombs without exploding them.
	/// </summary>
	public void disposeBombs()
	{
		for (int i = 0; i < bombs.Count; i++)
		{
			if (bombs[i] != null)
			{
				bombs[i].destroy();
			}
		}
		bombs.Clear();
	}

	/// <summary>
	/// Skipped if the first slot is already filled. Slot 0 spawns on wall side -1 and slot 1 on
	/// side 1.
	/// </summary>
	public void spawnVineWalls()
	{
		if (!(vineWalls[0] != null))
		{
			for (int i = 0; i < vineWalls.Length; i++)
			{
				vineWalls[i] = m_gameController.currentRoom.Spawn<TiledVine>(EntityType.UNDEFINED, "TiledVine", false, true);
				vineWalls[i].despawnAfterTime = false;
				vineWalls[i].spawnOnWall((i != 0) ? 1 : (-1));
			}
		}
	}

	public void removeVineWalls()
	{
		for (int i = 0; i < vineWalls.Length; i++)
		{
			if (vineWalls[i] != null)
			{
				vineWalls[i].despawn(true);
			}
		}
		// A fresh empty array lets spawnVineWalls spawn the walls again.
		vineWalls = new TiledVine[2];
	}

	public bool bodyVisible()
	{
		return spriteRenderer.isActive();
	}

	/// <summary>
	/// A hit while waiting in the corner starts the bomb mine attack; any other hit goes to
	/// DAMAGED.
	/// </summary>
	public override void OnDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
		base.OnDamaged(p_damageInfo, p_entity);
		if (m_currentState.Equals(State.MOVE_TO_CORNER_AND_WAIT))
		{
			changeState(State.BOMB_MINES_ATTACK);
		}
		else
		{
			changeState(State.DAMAGED);
		}
	}

	public void despawnVineBarriers()
	{
		for (int i = 0; i < vineBarriers.Count; i++)
		{
			if ((bool)vineBarriers[i] && vineBarriers[i].isActive())
			{
				vineBarriers[i].despawn(true);
			}
		}
		vineBarriers.Clear();
	}

	/// <summary>
	/// The guard stops death handling from running again once the game is in a boss-dead state.
	/// Spawned objects are cleared before base.OnDeath; then the boss enters DEATH and the game
	/// enters GAME_BOSS_DEAD_CC.
	/// </summary>
	public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
	{
		if (m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD || m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD_CC)
		{
			return;
		}
		m_renderer.SetActive(true);
		head.SetActive(false);
		m_gameHud.pauseAction -= OnPause;
		m_gameHud.unpauseAction -= OnUnPause;
		m_player.playerDeath -= OnPause;
		m_player.playerRevive -= OnUnPause;
		removeVineWalls();
		despawnVineBarriers();
		disposeBombs();
		base.OnDeath(p_damageInfo, p_entity);
		changeState(State.DEATH);
		m_stateController.changeState(StateDefinition.GAME_BOSS_DEAD_CC);
	}

	/// <summary>
	/// Also used on player death, so everything freezes until revive or unpause. The current state
	/// gets its own OnPause.
	/// </summary>
	private void OnPause()
	{
		m_animator.paused = true;
		head.paused = true;
		hahaBubbleRight.paused = true;
		hahaBubbleLeft.paused = true;
		m_states[m_currentState].OnPause();
	}

	private void OnUnPause()
	{
		m_animator.paused = false;
		head.paused = false;
		hahaBubbleRight.paused = false;
		hahaBubbleLeft.paused = false;
		m_states[m_currentState].OnUnPause();
	}
}
