/*
 * Every SPAWN_DELAY seconds, first one delay after initialize, drops a NecroWisp from y 10 above a
 * random floor segment and aims it at that segment at SPEED. The segments are gathered from every
 * floor row of the current room.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NecroWispController : Entity {

	public const float SPAWN_DELAY = 3f;
	public const float SPEED = 3f;

	private float m_spawnTimer;
	private List<FloorSegmentEntity> m_floorTiles;

	public override void initialize() {
		base.initialize();
		m_spawnTimer = SPAWN_DELAY;

		m_floorTiles = new List<FloorSegmentEntity>();
		for(int i=0; i<m_gameController.currentRoom.m_floors.Count; i++) {
			for(int j=0; j<m_gameController.currentRoom.m_floors[i].floors.Length; j++) {
				m_floorTiles.Add(m_gameController.currentRoom.m_floors[i].floors[j]);
			}
		}
	}

	public override void update(float p_deltaTime) {
		if (!active)
			return;
		base.update(p_deltaTime);
		m_spawnTimer -= p_deltaTime;
		if (m_spawnTimer <= 0f) {
			// The timer is reset rather than carried over, so at most one wisp spawns per update.
			m_spawnTimer = SPAWN_DELAY;
			spawnNecroWisp();
		}
	}

	private void spawnNecroWisp() {
		FloorSegmentEntity floor = m_floorTiles[UnityEngine.Random.Range(0, m_floorTiles.Count)];
		
		NecroWisp nw = m_gameController.currentRoom.Spawn<NecroWisp>(EntityType.UNDEFINED, "NecroWisp");
		nw.position = new Vector2(floor.position.x, 10f);
		nw.setTarget(SPEED, floor);
	}
}
