/*
 * Runs a boss fight as a set of state objects keyed by the State enum, starting in INTRO and
 * picking later attacks from a fixed rotation through getNext. Summoned entities are tracked in
 * two lists: one for the current state's summons and one for every summon in the fight. HUD pause
 * and player death both go to one pause handler, and HUD unpause and player revive both go to one
 * resume handler. These handlers freeze or resume the boss and its live summons, clear inactive
 * leftovers, and pass the event on to the current state object. Death kills every tracked summon
 * before the boss itself dies.
 */
using GameDataEditor;
using System;
using System.Collections.Generic;
using UnityEngine;

public class NecroScholar : BossEntity
{
	#region constants
	/// <summary>
	/// Horizontal offset for side positions: NECROMANCY and BAT_CYCLONE teleport the boss to x =
	/// +1.25 or -1.25.
	/// </summary>
	public const float MAX_X = 1.25f;
	#endregion /From Constants

	#region public
	public SpriteAnimation darkAura;
	#endregion /from public

	#region hide but public
	[HideInInspector]
	public Vector2 teleportInPosition;
	[HideInInspector]
	public State nextStateAfterTeleporting;
	[HideInInspector]
	public int currentStateIndex;
	[HideInInspector]
	public List<State> stateQueue;
	[HideInInspector]
	public List<Entity> conjuredEntities;		// The conjured entities that are local to this current use of a state
	[HideInInspector]
	public List<Entity> allConjuredEntities;	// The conjured entities that are viable from beginning of fight until the end
	#endregion /From hide but public

	/// <summary>
	/// The point 0.25 units above position.
	/// </summary>
	public Vector2 center => position + Vector2.up * 0.25f;

	#region enum
	public enum State
	{
		INTRO,
		TELEPORT_OUT_IN,
		NECROMANCY,
		CONTROL_NECROMANCY,
		BAT_CYCLONE,
		TOME_BREAKER,
		RAIN_OF_SKULLS,
		BAT_BRIGADE,
		VULNERABLE,
		DAMAGED,
		DEATH
	};
	#endregion /From enum

	#region base overrides
	public override void initialize()
	{
		base.initialize();

		// These four subscriptions are removed again in destroy, so the HUD and player do not keep
		// calling into a destroyed boss.
		m_gameHud.pauseAction += OnPause;
		m_gameHud.unpauseAction += OnUnPause;

		m_player.playerDeath += OnPause;
		m_player.playerRevive += OnUnPause;

		// The rotation getNext walks through in order, wrapping after the seventh entry, with
		// RAIN_OF_SKULLS in every other slot.
		stateQueue = new List<State>()
		{
			State.NECROMANCY,
			State.RAIN_OF_SKULLS,
			State.BAT_BRIGADE,
			State.RAIN_OF_SKULLS,
			State.NECROMANCY,
			State.RAIN_OF_SKULLS,
			State.BAT_BRIGADE
		};

		// Each state object gets this boss as its owner, and changeState looks states up by these
		// keys.
		m_states.Add(State.INTRO, new NecroScholarIntroState(this));
		m_states.Add(State.TELEPORT_OUT_IN, new NecroScholarTeleportOutInState(this));
		m_states.Add(State.NECROMANCY, new NecroScholarNecromancy(this));
		m_states.Add(State.BAT_CYCLONE, new NecroScholarBatCyclone(this));
		m_states.Add(State.BAT_BRIGADE, new NecroScholarBatBrigade(this));
		m_states.Add(State.RAIN_OF_SKULLS, new NecroScholarRainingSkull(this));
		m_states.Add(State.CONTROL_NECROMANCY, new NecroScholarControlNecromancy(this));
		m_states.Add(State.VULNERABLE, new NecroScholarVulnerableState(this));
		m_states.Add(State.DAMAGED, new NecroScholarDamagedState(this));

		// This goes last since it changes state automatically once it's done
		changeState(State.INTRO);
	}
	public override List<EntityPrefabDependency> GetPrefabDependencies()
	{
		// Pairs each prefab key with a count; the string keys must match prefab names exactly.
		return new List<EntityPrefabDependency>()
		{
			new EntityPrefabDependency("BookwormWisp", 8),
			new EntityPrefabDependency("NecroScholarRainSkullsAttack", 1),
			new EntityPrefabDependency(GDEItemKeys.Bestiary_NecroBat, 10),
			new EntityPrefabDependency(GDEItemKeys.Bestiary_BookwormBones, 10),
			new EntityPrefabDependency("BookwormSkull", 20),
			new EntityPrefabDependency("Bone", 10)
		};
	}

	/// <summary>
	/// Freezes the boss animator, then handles each tracked summon: active ones have their animator
	/// paused, inactive ones whose GameObject is still active are destroyed, and finally the
	/// current state's OnPause runs.
	/// </summary>
	private void OnPause()
	{
		if (m_animator)
		{
			m_animator.paused = true;
		}

		if (allConjuredEntities != null && allConjuredEntities.Count > 0)
		{
			for (int i = 0; i < allConjuredEntities.Count; i++)
			{
				if( allConjuredEntities[i] == null )
				{
					continue;
				}

				if (allConjuredEntities[i].active)
				{
					if (allConjuredEntities[i].animator)
					{
						allConjuredEntities[i].animator.paused = true;
					}
				}
				else
				{
					// Unity's bool conversion is false for a destroyed object, so summons already
					// gone are skipped here.
					if(allConjuredEntities[i].gameObject && allConjuredEntities[i].gameObject.activeSelf)
					{
						allConjuredEntities[i].destroy();
					}
				}
			}
		}

		// The key check skips any current state that has no registered object.
		if (m_states != null && m_states.ContainsKey(m_currentState))
		{
			m_states[m_currentState].OnPause();
		}
	}

	/// <summary>
	/// Mirrors OnPause: unpauses animators, destroys inactive leftovers the same way and calls the
	/// current state's OnUnPause.
	/// </summary>
	private void OnUnPause()
	{
		if (m_animator)
		{
			m_animator.paused = false;
		}

		if (allConjuredEntities != null && allConjuredEntities.Count > 0)
		{
			for (int i = 0; i < allConjuredEntities.Count; i++)
			{
				if (allConjuredEntities[i] == null)
				{
					continue;
				}

				if (allConjuredEntities[i].active)
				{
					if (allConjuredEntities[i].animator)
					{
						allConjuredEntities[i].animator.paused = false;
					}
				}
				else
				{
					if (allConjuredEntities[i].gameObject && allConjuredEntities[i].gameObject.activeSelf)
					{
						allConjuredEntities[i].destroy();
					}
				}
			}
		}

		if (m_states != null && m_states.ContainsKey(m_currentState))
		{
			m_states[m_currentState].OnUnPause();
		}
	}

	/// <summary>
	/// Every hit that reaches here switches to DAMAGED after the base handling, cutting off
	/// whatever attack state was running.
	/// </summary>
	public override void OnDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
		base.OnDamaged(p_damageInfo, p_entity);

		changeState(State.DAMAGED);
	}

	public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
	{
		// Once the controller is in either boss-dead state, later calls return here, so the
		// cleanup below runs once.
		if (m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD ||
			m_stateController.currentState == StateDefinition.GAME_BOSS_DEAD_CC)
		{
			return;
		}

		// Ensure that all my conjured enemies are dead or destroyed
		if (allConjuredEntities != null && allConjuredEntities.Count > 0)
		{
			// Active summons are killed through their own OnDeath with no damage info or source;
			// inactive ones with a live GameObject are destroyed.
			for (int i = 0; i < allConjuredEntities.Count; i++)
			{
				if (allConjuredEntities[i] == null)
				{
					continue;
				}

				if (allConjuredEntities[i].active)
				{
					allConjuredEntities[i].OnDeath(null, null);
				}
				else
				{
					if (allConjuredEntities[i].gameObject && allConjuredEntities[i].gameObject.activeSelf)
					{
						allConjuredEntities[i].destroy();
					}
				}
			}
		}

		// Summons are cleared first, then base death, the DEATH state, and the controller switch
		// that the guard above checks for.
		base.OnDeath(p_damageInfo, p_entity);

		changeState(State.DEATH);
		m_stateController.changeState(StateDefinition.GAME_BOSS_DEAD_CC);
	}

	public override void destroy()
	{
		m_gameHud.pauseAction -= OnPause;
		m_gameHud.unpauseAction -= OnUnPause;

		m_player.playerDeath -= OnPause;
		m_player.playerRevive -= OnUnPause;

		base.destroy();
	}
	#endregion /From base overrides

	/// <summary>
	/// The x coordinate is 0 or ±MAX_X and the y coordinate is the current room's floor height for
	/// a floor index. For example, if both NECROMANCY coin flips are true, the result is (1.25, Y
	/// of floor 3). States without a case, such as RAIN_OF_SKULLS, use (0, Y of floor 2).
	/// </summary>
	public Vector2 getTeleportInPositionForState(State p_state)
	{
		Vector2 teleportInPos;

		// Grab a random position to show up at.
		switch (p_state)
		{
			case State.NECROMANCY:
				// Random.value > 0.5 gives roughly even odds for each choice.
				bool bottomPlatform = UnityEngine.Random.value > 0.5f;
				bool isLeft = UnityEngine.Random.value > 0.5f;

				teleportInPos = new Vector2(MAX_X * (isLeft ? 1 : -1), m_gameController.currentRoom.getFloorYPos(bottomPlatform ? 3 : 0));

				break;

			case State.TOME_BREAKER:
				teleportInPos = new Vector2(0, m_gameController.currentRoom.getFloorYPos(0));

				break;

			case State.BAT_BRIGADE:
				teleportInPos = new Vector2(0, m_gameController.currentRoom.getFloorYPos(3));

				break;

			case State.BAT_CYCLONE:
				int direction = UnityEngine.Random.value > 0.5f ? 1 : -1;
				teleportInPos = new Vector2(MAX_X * direction, m_gameController.currentRoom.getFloorYPos(0));

				break;

			default:
				teleportInPos = new Vector2(0, m_gameController.currentRoom.getFloorYPos(2));

				break;
		}

		return teleportInPos;
	}

	/// <summary>
	/// Returns the entry at currentStateIndex, then advances the index. For example, index 6
	/// returns BAT_BRIGADE and resets the index to 0. stateQueue must be filled first, which
	/// initialize does.
	/// </summary>
	public State getNext()
	{
		State CurrentState = stateQueue[currentStateIndex];
		currentStateIndex++;
		if (currentStateIndex >= stateQueue.Count)
		{
			currentStateIndex = 0;
		}

		return CurrentState;
	}

	/// <summary>
	/// The per-state list takes every call, duplicates included; the fight-wide list keeps one copy
	/// of each entity, so the pause and death loops visit each summon once.
	/// </summary>
	public void OnConjuredEntity(Entity p_entity)
	{
		conjuredEntities.Add(p_entity);

		// Add to the list of "conjured entities" if it has not already been added
		if(!allConjuredEntities.Contains(p_entity))
		{
			allConjuredEntities.Add(p_entity);
		}
	}

	/// <summary>
	/// Acts only on a change. Turning on activates the aura and plays idle. Turning off plays
	/// dispelled and deactivates the aura in the completion callback, so it stays visible until
	/// that animation ends.
	/// </summary>
	public void setDarkAuraActive(bool p_active)
	{
		if (p_active && !darkAura.isActive())
		{
			darkAura.SetActive(p_active);
			darkAura.Play("idle");
		}
		else if (!p_active && darkAura.isActive())
		{
			darkAura.Play("dispelled", () => { darkAura.SetActive(p_active); });
		}
	}
}
