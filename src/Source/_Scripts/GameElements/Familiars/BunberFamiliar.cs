/*
 * A familiar with four states: spawn, move to a target point, reveal an item and despawn. spawn
 * and despawn only switch state, and bombs starts as a new empty list each time initialize runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class BunberFamiliar : Familiar
{
	public enum State
	{
		SPAWN,
		MOVE_TO_TARGET_POINT,
		REVEAL_ITEM,
		DESPAWN,
	}

	public Transform bombSpawnPoint;
	public Transform itemSpawnPoint;

	public List<Bomb> bombs;

	public override void initialize()
	{
		base.initialize();

		bombs = new List<Bomb>();

		m_states.Add(State.SPAWN, 					new BunberFamiliarSpawnState(this));
		m_states.Add(State.MOVE_TO_TARGET_POINT, 	new BunberFamiliarMoveToTargetPointState(this));
		m_states.Add(State.REVEAL_ITEM, 			new BunberFamiliarRevealItemState(this));
		m_states.Add(State.DESPAWN, 				new BunberFamiliarDespawnState(this));
	}

	public override void spawn()
	{
		changeState(State.SPAWN);
	}

	public override void despawn()
	{
		changeState(State.DESPAWN);
	}
}
