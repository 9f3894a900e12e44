/*
 * Keeps the list of live entities and, each frame, removes null or killed ones and updates the
 * rest with GameTime.delta when the current state allows it. It also spawns pickup entities into
 * the current room, choosing a random pickup type from the game data. Initialize creates the list;
 * Update does nothing until OnApplicationStart has built the selector and the pickup table. An
 * optional diagnostic mode times the update loop and logs the result.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using GameDataEditor;
using Selectionator;

public class EntityController : CnCController 
{
	public const int MAX_PICKUPS = 20; //The maximum pickups allowed in the room at any given time

	public bool m_showDiagnosticUpdateLoop;
	public float m_refreshRate;

	/// <summary>
	/// Set by OnApplicationStart; until then Update returns at once.
	/// </summary>
	bool m_initialized;

	List<Entity> entities;

	/// <summary>
	/// Picks one entry from m_pickups for each spawnPickup call.
	/// </summary>
	Selector m_pickupSelector;

	[HideInInspector]
	public List<PickupSelector> m_pickups;

	float m_refreshTimer;
	Stopwatch sw;

	public override void Initialize() {
		base.Initialize();
		entities = new List<Entity> ();

		m_refreshTimer = 0;
		sw = new Stopwatch();
	}

	public override void OnApplicationStart() {
		base.OnApplicationStart();
		m_initialized = true;
		m_pickupSelector = new Selector(SelectionPivot.Mean, SelectionRange.All);

		//Setup Pickups Selector
		m_pickups = new List<PickupSelector>();
		var pickups = GDEDataManager.GetAllItems<GDEPickupData>();
		for(int i = 0; i < pickups.Count; i++) 
		{
			// The phantom token is left out of m_pickups, so spawnPickup never chooses it.
			if(pickups[i].Key.Equals(GDEItemKeys.Pickup_phantomToken)) //Don't include tokens in random chance drops
				continue;
			PickupSelector ps = new PickupSelector();
			ps.data = pickups[i];
			ps.gameController = m_gameController;
			m_pickups.Add(ps);
		}
	}

	/// <summary>
	/// Adding an entity that is already listed does nothing, so an entity is never updated twice in
	/// one frame.
	/// </summary>
	public void addEntity(Entity p_entity) {
		if(!entities.Contains(p_entity)) {
			entities.Add(p_entity);
		}
	}

	public void removeEntity(Entity p_entity) {
		if(entities.Contains(p_entity)) {
			entities.Remove(p_entity);
		}
	}
		
	public void Update() {
		if(m_initialized == false)
			return;

		// The stopwatch restarts only on frames where the timer has reached m_refreshRate and
		// stops at the end of that same frame, so with a rate of 1 about one frame's loop time is
		// logged per second.
		if(m_showDiagnosticUpdateLoop)
		{
			m_refreshTimer+=Time.deltaTime;
			if(m_refreshTimer >= m_refreshRate)
			{
				sw.Reset();
				sw.Start();
			}
		}

		//Don't update if game is stopped
		CnCState state = m_stateController.getState() as CnCState;
		//Yippie let's go through the list backwards so that nothing gets skipped.
		for(int i = entities.Count-1; i > -1; i--) {
			if(entities[i] == null) {
				entities.RemoveAt(i);
				continue;
			}

			if(entities[i].killed) {
				entities.RemoveAt(i);
				continue;
			}
		
			// Null and killed entries are removed even while the state stops entity updates.
			if(state.updateEntities) {
				entities[i].update(GameTime.delta);
			}
		}

		if(m_showDiagnosticUpdateLoop && m_refreshTimer >= m_refreshRate)
		{
			m_refreshTimer = 0;
			sw.Stop();
			DebugConsole.LogFormat("Entity update loop {0} ms", sw.ElapsedMilliseconds);
		}
	}


	public void spawnPickup(Vector2 direction, Vector2 spawnPosition)
	{
		// No spawn once the pickup pool already holds MAX_PICKUPS spawned entries.
		if(PoolController.GetPool(EntityType.PICKUP).SpawnedCount >= MAX_PICKUPS)
			return;
		
		GDEPickupData pickupData = m_pickupSelector.Single(m_pickups).data;
		PickupEntity pickupEntity = m_gameController.currentRoom.Spawn<PickupEntity>(EntityType.PICKUP, pickupData.prefab, true, true);
		// Clamps x to ±2.125 and y to -2.5..3.125; a spawn at (3, -4) lands at (2.125, -2.5).
		pickupEntity.position = new Vector2(Mathf.Clamp(spawnPosition.x, -2.125f, 2.125f), Mathf.Clamp( spawnPosition.y, -2.5f, 3.125f));
		pickupEntity.setPickupData(pickupData);
		// Any positive magnet distance makes every pickup idle, small souls included; otherwise
		// only small souls move to the player, given the normalized direction scaled by 5.
		if(m_gameController.gameState.magnetAttractDistance > 0)
		{
			pickupEntity.startIdle();
		} 
		else if(pickupData.Key == GDEItemKeys.Pickup_smallSoul)
		{
			pickupEntity.startMoveToPlayer(direction.normalized * 5f, false);
		} 
		else 
		{
			pickupEntity.startIdle();
		}
	}

	/// <summary>
	/// Skips the MAX_PICKUPS check and the magnet check that spawnPickup makes, so a small soul
	/// always spawns and moves to the player.
	/// </summary>
	public void spawnSmallSoulPickup(Vector2 direction, Vector2 spawnPosition)
	{
		GDEPickupData pickupData = new GDEPickupData(GDEItemKeys.Pickup_smallSoul);
		PickupEntity pickupEntity = m_gameController.currentRoom.Spawn<PickupEntity>(EntityType.PICKUP, pickupData.prefab, true, true);
		pickupEntity.position = new Vector2(Mathf.Clamp(spawnPosition.x, -2.125f, 2.125f), Mathf.Clamp( spawnPosition.y, -2.5f, 3.125f));
		pickupEntity.setPickupData(pickupData);
		pickupEntity.startMoveToPlayer(direction.normalized * 5f, false);
	}

}
