/*
 * Drives a wisp that plays a spawn animation and glides to a target point. It then leaves a poison
 * gloop, plays a summon animation, spawns an enemy in its place, reports the enemy to a NecroWitch
 * or NecroScholar boss if one is set, and destroys itself. When aimed at a floor segment, it makes
 * that segment blink until it arrives, fades out or dies.
 */
using System.Collections.Generic;
using UnityEngine;

public class NecroWisp : Entity {

	public string m_enemyToSpawn;
	public TileEffect m_poisonGloop;

	private bool m_moveToTarget;
	private Vector2 m_targetPosition;
	private float m_speed;
	private BossEntity m_boss;
	private FloorSegmentEntity m_currentFloor;

	public override void initialize() {
		base.initialize();
		m_moveToTarget = false;
		m_currentFloor = null;

		AudioController.Play("NecroWitch-SpawnMinion");
		m_animator.Play("spawn", () => {
			m_animator.Play("idle");
			m_moveToTarget = true;
		});

		// The hit box is on only when the game state's flashlightsDestroyProjectiles flag is set.
		m_hitBox.active = m_gameController.gameState.flashlightsDestroyProjectiles;
	}

	public override List<EntityPrefabDependency> GetPrefabDependencies() {
		return new List<EntityPrefabDependency>() { new EntityPrefabDependency(m_enemyToSpawn, 5), new EntityPrefabDependency(m_poisonGloop.name, 5) };
	}

	protected override void createShadow() {
	} 

	public override void updateShadow(float p_deltaTime) {
	}

	public virtual void setTarget(float speed, Vector2 targetPosition) {
		m_speed = speed;
		m_targetPosition = targetPosition;
	}

	public virtual void setTarget(float p_speed, FloorSegmentEntity p_floor) {
		m_speed = p_speed;
		m_currentFloor = p_floor;
		m_currentFloor.blink(Color.white, BlendModes.BlendMode.Overlay);

		// Aims at the floor line of the segment's row, keeping the segment's x. The row is looked
		// up from half a unit above the segment.
		int row = m_gameController.currentRoom.getCurrentFloor(m_currentFloor.position.y + 0.5f);
		float y = m_gameController.currentRoom.getFloorYPos(row);
		m_targetPosition = new Vector2(m_currentFloor.position.x, y);
	}

	public void setBoss(BossEntity p_boss) {
		m_boss = p_boss;
	}

	public override void update(float p_deltaTime) {
		if (!active || !m_moveToTarget)
			return;
		moveToTarget(p_deltaTime);
	}

	private void moveToTarget(float p_deltaTime) {
		// MoveTowards never overshoots. The snap within 0.001 also clears m_moveToTarget, so
		// arrival triggers the summon only once.
		position = Vector2.MoveTowards(position, m_targetPosition, m_speed * p_deltaTime);
		if (Vector2.Distance(position, m_targetPosition) <= 0.001f) {
			position = m_targetPosition;
			m_moveToTarget = false;
			damager.active = false;
			spawnEnemy();
		}
	}

	private void spawnEnemy() {
		m_currentFloor.stopBlink();
		spawnGloop();
		m_animator.Play("summon", () => {
			// The enemy appears only after the summon animation completes, and the wisp is
			// destroyed right after in the same callback.
			Entity e = m_gameController.currentRoom.Spawn<Entity>(EntityType.ENEMY, m_enemyToSpawn);
			e.position = position;

			if (m_boss) {
				if (m_boss is NecroWitch)
					((NecroWitch)m_boss).OnConjuredEntity(e);
				else if (m_boss is NecroScholar)
					((NecroScholar)m_boss).OnConjuredEntity(e);
			}

			destroy();
		});
	}

	private void spawnGloop() {
		PoisonGloop g = m_gameController.currentRoom.Spawn<PoisonGloop>(EntityType.UNDEFINED, m_poisonGloop.name);
		g.position = position;
		g.m_dissipateTime = 4f;
		g.place(Vector2.down);
	}

	public override void fadeOut(float duration, bool destroy) {
		// Stopping movement and the blink here and in OnDeath keeps a removed wisp from leaving
		// its floor blinking.
		m_moveToTarget = false;
		if (m_currentFloor != null) {
			m_currentFloor.stopBlink();
		}
		base.fadeOut(duration, destroy);
	}

	public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity) {
		m_moveToTarget = false;
		if (m_currentFloor != null) {
			m_currentFloor.stopBlink();
		}
		base.OnDeath(p_damageInfo, p_entity);
	}
}
