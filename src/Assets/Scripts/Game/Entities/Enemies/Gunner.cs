/*
 * Runs a stationary shooter that spawns facing the room centre and fires one projectile on frame
 * 14 of "attack". It then idles, or teleports to a random floor edge and spawns again. update runs
 * only while no spawn, attack or despawn animation is playing, and it fires again every
 * m_shootDelay seconds. With m_layFlamePillars, six hidden FlamePillars are placed in front of it
 * at startup. After each shot they are activated one by one while the current projectile stays
 * active. On death, pillars already burning are set to die after they despawn, and the others are
 * destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class Gunner : EnemyEntity {
  public bool teleports;
  public bool m_layFlamePillars;

  public float m_shootDelay;
  public float m_bulletSpeed;
  [Space]
  public Transform m_projectileSpawnPoint;
  public Projectile m_projectilePrefab;

  private Projectile m_currentProjectile;
  private bool m_isSpawning;
  private bool m_isShooting;
  private bool m_isDespawning;
  private float m_shootTimer;
  private Vector2 m_facingDirection;

  private List<FlamePillar> m_flamePillars;
  private float m_firePillarActivationDelay;
  private float m_firePillarTimer;
  private int m_currentFirePillar;

  public override void initialize() {
    base.initialize();
    m_isSpawning = true;
    m_isShooting = false;
    m_isDespawning = false;
    m_shootTimer = 0;
    m_damager.active = false;
    m_facingDirection = position.x > 0 ? Vector2.left : Vector2.right;
    // Facing left uses scaleX 1, and facing right uses -1.
    scaleX = m_facingDirection.Equals(Vector2.left) ? 1 : -1;

    m_facePlayerOnDeath = false;

    // For example, bulletSpeed 2 gives 0.25 seconds, the time the bullet takes to cover half a
    // unit, which is the spacing between pillars.
    m_firePillarActivationDelay = (1f / m_bulletSpeed) * 0.5f;
    m_firePillarTimer = 0;
    m_currentFirePillar = 0;

    m_animator.Play("spawn", spawningFinished);

    if (m_layFlamePillars) {
      createFlamePillars();
    }
  }

  public override System.Collections.Generic.List<EntityPrefabDependency> GetPrefabDependencies() {
    System.Collections.Generic.List<EntityPrefabDependency> list = new System.Collections.Generic.List<EntityPrefabDependency>();
    if (m_projectilePrefab) {
      list.Add(new EntityPrefabDependency(m_projectilePrefab.name, 2));
    }
    if (m_layFlamePillars) {
      // Two Gunners' worth of pillars are requested, at six pillars each.
      list.Add(new EntityPrefabDependency("FlamePillar", 12));
    }
    return list;
  }

  private void spawningFinished() {
    m_animator.Play("idle");
    m_isSpawning = false;
    m_shootTimer = 0;
    shoot();
  }
  private void teleport() {
    m_damager.active = false;
    m_isDespawning = true;
    m_animator.Play("despawn", OnDespawnFinished);
  }

  private void OnDespawnFinished() {
    position = getTeleportPosition();
    m_facingDirection = position.x > 0 ? Vector2.left : Vector2.right;
    scaleX = position.x > 0 ? 1 : -1;
    m_isDespawning = false;
    m_isSpawning = true;
    m_animator.Play("spawn", spawningFinished);
  }

  public Vector2 getTeleportPosition() {
    Vector2 pos = position;
    int floor = 0;
    // It keeps choosing one of three floors and x = ±1.6 until the result is more than 0.1 away
    // from the current position.
    while (Vector2.Distance(pos, position) <= 0.1f) {
      floor = UnityEngine.Random.Range(0, 3);
      pos = new Vector2(UnityEngine.Random.value > 0.5f ? -1.6f : 1.6f, m_gameController.currentRoom.getFloorYPos(floor));
    }
    return pos;
  }

  public override void update(float p_deltaTime) {
    // The shoot timer and pillar sequence are frozen while any animation-driven phase runs.
    if (m_isSpawning || m_isShooting || m_isDespawning || !active) {
      return;
    }
    base.update(p_deltaTime);
    m_shootTimer += p_deltaTime;
    if (m_shootTimer >= m_shootDelay) {
      m_shootTimer = 0;
      shoot();
    }

    // Pillar activation goes on only while the latest projectile is still active.
    if (m_layFlamePillars && m_flamePillars != null && m_currentProjectile != null && m_currentProjectile.active) {
      m_firePillarTimer += p_deltaTime;
      if (m_firePillarTimer >= m_firePillarActivationDelay && m_currentFirePillar < m_flamePillars.Count) {
        m_firePillarTimer = 0;
        if (m_flamePillars[m_currentFirePillar] != null) {
          m_flamePillars[m_currentFirePillar].SetActive(true);
          m_flamePillars[m_currentFirePillar].activate();
        }
        m_currentFirePillar += 1;
      }
    }

  }

  private void shoot() {
    m_isShooting = true;
    m_animator.Play("attack", (frame) => {
      if (frame == 14) {
        AudioController.Play("Gunner-Shot");
        Room room = m_gameController.currentRoom;
        m_currentProjectile = room.Spawn<Projectile>(EntityType.PROJECTILE, m_projectilePrefab.name, true, true);
        m_currentProjectile.position = (Vector2)m_projectileSpawnPoint.position;
        m_currentProjectile.shootDefault(m_bulletSpeed, m_facingDirection, false, false);
        // Clearing m_isShooting at the shot lets update run again while the attack animation
        // finishes.
        m_isShooting = false;

        // Setting the timer to the full delay lets the first pillar light on the next update, and
        // the pillar index starts over.
        m_firePillarTimer = m_firePillarActivationDelay;
        m_currentFirePillar = 0;
      }
      if (frame == m_animator.GetFrameCount() - 1) {
        if (teleports) {
          teleport();
        } else {
          m_animator.Play("idle");
        }
      }
    });
  }

  private void createFlamePillars() {
    m_flamePillars = new List<FlamePillar>();
    // Facing right (scaleX -1) gives startX -0.75, so the pillars sit at x = -0.75, -0.25, 0.25,
    // 0.75, 1.25 and 1.75 on the Gunner's y.
    float startX = 0.75f * scaleX;
    float fixedY = position.y;
    float spacing = 0.5f;
    for (int i = 0; i < 6; ++i) {
      FlamePillar f = m_gameController.currentRoom.Spawn<FlamePillar>(EntityType.UNDEFINED, "FlamePillar", true, true);
      f.position = new Vector2(startX + (m_facingDirection.x * (spacing * i)), fixedY);
      f.gameObject.SetActive(false);
      m_flamePillars.Add(f);
    }



  }

  public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity) {
    if (m_layFlamePillars && m_flamePillars != null) {
      for (int i = 0; i < m_flamePillars.Count; ++i) {
        if (m_flamePillars[i] == null) {
          continue;
        }
        // A pillar that is burning finishes its despawn and then dies. A pillar that was never lit
        // is destroyed at once.
        if (m_flamePillars[i].activated) {
          m_flamePillars[i].m_deathAfterDespawn = true;
        } else if (m_flamePillars[i].active) {
          m_flamePillars[i].destroy();
        }
      }
    }
    base.OnDeath(p_damageInfo, p_entity);
  }
}
