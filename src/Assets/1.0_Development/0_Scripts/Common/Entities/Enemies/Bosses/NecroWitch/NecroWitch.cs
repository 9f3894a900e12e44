/*
 * Runs a boss fight built from state objects, with the same two-list summon tracking and
 * pause/revive handling as the other necro boss. It adds helpers for spawn positions set in the
 * inspector: getSpawnPoint snaps a point onto its floor, and getFurthestPointFromPlayer chooses
 * among those snapped points. Both summon lists are created in initialize. The fight-wide list is
 * private, so summons are registered only through OnConjuredEntity. On death the boss unsubscribes
 * its handlers and kills every summon before entering DEATH.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class NecroWitch : BossEntity 
{
	#region enum
	public enum State
	{
		INTRO,
		TELEPORT_OUT,
		CONJURING_UNDEAD_SPIRITS,
		CONJURING_RAIN,
		CONTROLLING_UNDEAD,
		VULNERABLE,
		DAMAGED,
		DEATH
	};
	#endregion /From enum

	#region public
	public string m_necroWispKey;
	public SpriteAnimation m_darkAura;
	
	/// <summary>
	/// Raw positions from the inspector. Only x is used as is; y only selects which floor the point
	/// belongs to.
	/// </summary>
	public List<Vector2> m_spawnPoints;

	[Space]
	public List<Transform> m_conjureSpawnPoints;
	public List<Vector2> m_conjurePoints;
	#endregion /From public

	#region hide but public
	[HideInInspector]
	public List<Entity> conjuredEntities;		// The conjured entities that are local to this current use of a state
	private List<Entity> allConjuredEntities;	// The conjured entities that are viable from beginning of fight until the end
	#endregion /From hide but public

	#region methods
	/// <summary>
	/// Snaps a spawn point's height to its floor. For example, a point (1, 0.7) gives (1, floor Y),
	/// where the floor is the one getCurrentFloor finds for 0.7. p_index must be a valid index into
	/// m_spawnPoints.
	/// </summary>
	public Vector2 getSpawnPoint(int p_index)
	{
		Room room = m_gameController.currentRoom;

		Vector2 spawnPos = m_spawnPoints[p_index];
		int floorIndex = room.getCurrentFloor(spawnPos.y);
		float floorYPos = room.getFloorYPos(floorIndex);

		return new Vector2(spawnPos.x, floorYPos);
	}

	#region base override
	public override void initialize()
	{
		base.initialize();

		m_gameHud.pauseAction += OnPause;
		m_gameHud.unpauseAction += OnUnPause;

		m_player.playerDeath += OnPause;
		m_player.playerRevive += OnUnPause;

		// Created before any state runs, so OnConjuredEntity and the pause loops can add to and
		// iterate these lists.
		conjuredEntities = new List<Entity>();
		allConjuredEntities = new List<Entity>();

		m_states.Add(State.INTRO, new NecroWitchIntroState(this));
		m_states.Add(State.TELEPORT_OUT, new NecroWitchTeleportOutState(this));
		m_states.Add(State.CONJURING_UNDEAD_SPIRITS, new NecroWitchConjuringUndeadSpiritsState(this));
		m_states.Add(State.CONJURING_RAIN, new NecroWitchConjuringRainState(this));
		m_states.Add(State.CONTROLLING_UNDEAD, new NecroWitchControllingUndeadState(this));
		m_states.Add(State.VULNERABLE, new NecroWitchVulnerableState(this));
		m_states.Add(State.DAMAGED, new NecroWitchDamagedState(this));
		m_states.Add(State.DEATH, new NecroWitchDeathState(this));

		// This goes last since it changes state automatically once it's done
		changeState(State.INTRO);
	}

	public override List<EntityPrefabDependency> GetPrefabDependencies()
	{
		return new List<EntityPrefabDependency>()
		{
			new EntityPrefabDependency("NecroWisp", 8),
			new EntityPrefabDependency("NecroWitchRainSkullsAttack", 1),
			new EntityPrefabDependency("BossKey", 1),
			new EntityPrefabDependency(GameDataEditor.GDEItemKeys.Bestiary_NecroSkeleton, 10),
			new EntityPrefabDependency("PoisonGloop2", 10),
			new EntityPrefabDependency("NecroSkull", 20)
		};
	}

	/// <summary>
	/// Pauses the animator, freezes active summons, destroys inactive ones whose GameObject is
	/// still active, then calls the current state's OnPause.
	/// </summary>
	private void OnPause()
	{
		if (m_animator)
		{
			m_animator.paused = true;
		}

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
					allConjuredEntities[i].animator.paused = true;
				}
			}
			else
			{
				// Destroy any duplicate witch-made enemies: checks if the current "enemy"
				// has a gameobject and it's active.
				if (allConjuredEntities[i].gameObject && allConjuredEntities[i].gameObject.activeSelf)
				{
					allConjuredEntities[i].destroy();
				}
			}
		}

		// Skips current states that have no registered object.
		if (m_states != null && m_states.ContainsKey(m_currentState))
		{
			m_states[m_currentState].OnPause();
		}
	}

	/// <summary>
	/// Mirrors OnPause, but unpauses animators and calls the current state's OnUnPause.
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
					// Destroy any duplicate witch-made enemies: checks if the current "enemy"
					// has a gameobject and it's active.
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

	public override void OnDamaged(DamageInfo p_damageInfo, Entity p_entity)
	{
		base.OnDamaged(p_damageInfo, p_entity);

		// Any hit that reaches here interrupts the running attack by switching to DAMAGED.
		changeState(State.DAMAGED);
	}

    public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
    {
        // Unsubscribes first, so a HUD pause or player death after this point no longer reaches
        // the summon loops.
        m_gameHud.pauseAction -= OnPause;
        m_gameHud.unpauseAction -= OnUnPause;

        m_player.playerDeath -= OnPause;
        m_player.playerRevive -= OnUnPause;

        // Ensure that all my conjured enemies are dead or destroyed
        for (int i = 0; i < allConjuredEntities.Count; i++)
        {
			// Active summons die through their own OnDeath with no damage info or source; inactive
			// ones with an active GameObject are destroyed.
			if( allConjuredEntities[i].active )
			{
				allConjuredEntities[i].OnDeath(null, null);
			}
			else
			{
				if (allConjuredEntities[i].gameObject.activeSelf)
				{
					allConjuredEntities[i].destroy();
				}
			}
        }

        // Base death runs after the summons are cleared, then DEATH, which has a registered state
        // object here.
        base.OnDeath(p_damageInfo, p_entity);

		changeState(State.DEATH);
    }

	/// <summary>
	/// Acts only on a change; when turning off, the aura is hidden only after the dispelled
	/// animation completes.
	/// </summary>
	public void setDarkAuraActive(bool p_active)
	{
		if(p_active && !m_darkAura.isActive())
		{
			m_darkAura.SetActive(p_active);
			m_darkAura.Play("idle");
		}
		else if(!p_active && m_darkAura.isActive())
		{
			m_darkAura.Play("dispelled", () => { m_darkAura.SetActive(p_active); });
		}
	}

    /// <summary>
    /// Grabs the spawn position that is furthest from the player spawn point.
    /// </summary>
    /// <param name="p_exclude">Spawn position to not select</param>
    public Vector2 getFurthestPointFromPlayer(Vector2 p_exclude)
	{
		float highestDist = 0.0f;
		Vector2 spawnPos = Vector2.zero;
		for (int i = 0; i < m_spawnPoints.Count; i++)
		{
			if (Vector2.Distance(p_exclude, getSpawnPoint(i)) < float.Epsilon)
			{
				continue;
			}

			float currentDist = Vector2.Distance(m_player.position, getSpawnPoint(i));
			if (currentDist > highestDist)
			{
				highestDist = currentDist;
				spawnPos = getSpawnPoint(i);
			}
		}

		return spawnPos;
	}


	/// <summary>
	/// Also unsubscribes; removing a handler that OnDeath already removed does nothing for C#
	/// delegates.
	/// </summary>
	public override void destroy()
	{
		m_gameHud.pauseAction -= OnPause;
		m_gameHud.unpauseAction -= OnUnPause;

		m_player.playerDeath -= OnPause;
		m_player.playerRevive -= OnUnPause;

		base.destroy();
    }
    #endregion /From base override

    /// <summary>
    /// The per-state list records every call; the fight-wide list records each entity once.
    /// </summary>
    public void OnConjuredEntity(Entity p_entity)
    {
        conjuredEntities.Add(p_entity);

        // Add to the list of "conjured entities" if it has not already been added
        if (!allConjuredEntities.Contains(p_entity))
        {
            allConjuredEntities.Add(p_entity);
        }
    }
    #endregion
}
