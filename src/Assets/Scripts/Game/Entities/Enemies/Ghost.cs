/*
 * Runs a floating enemy whose sprite bobs on a sine wave while the body drifts toward a follow
 * point. The follow point is the player when within m_chaseRadius, otherwise a random point in the
 * room. When spawnsProjectile is set, a random delay counts down and then plays
 * "spawn-projectile". That animation fires one Bullet on frame spawnProjectileOnFrame and returns
 * to "idle" on its last frame. Bobbing and following pause while the ghost spawns or shoots. Death
 * raises OnGhostDestroyedTutorial before the base death handling.
 */
using System;
using UnityEngine;

public class Ghost : EnemyEntity {
  [Header("Bobble")]
  public float m_bobbleHeight = 1;
  public float m_bobbleSpeed = 1;

  [Header("Follow")]
  public float m_followSpeed = 2;
  public float m_followYReduction = 0.5f;
  public float m_secondsToUpdateFollowPoint = 2f;
  public float m_chaseRadius = 2;


  [Header("Projectile")]
  public bool spawnsProjectile;
  public Bullet projectile;
  public float projectileSpeed;
  public Vector2 projectileDirection;
  public int spawnProjectileOnFrame;
  public Transform spawnProjectilePoint;
  public float minProjectileSpawnDelay;
  public float maxProjectileSpawnDelay;

  [HideInInspector]
  public bool m_stayInPlace;

  Vector2 m_lastDirection;
  bool m_turning;
  bool m_spawing;
  bool m_projectileSpawning;
  float m_projectileSpawnDelay;
  bool m_projectileHasSpawned;

  private Vector2 origin;
  private Vector2 m_targetFollowPoint;
  private float m_timeSinceLastUpdatedFollowPoint;
  private float m_bobbleTime;


  public event System.Action OnGhostDestroyedTutorial = delegate { };

  public override void initialize() {
    base.initialize();
    // The bob is measured from the renderer's starting local position, not from the entity's
    // position.
    origin = (Vector2)m_renderer.transform.localPosition;
    // Starting the timer at its threshold makes the first updateFollow choose a follow point at
    // once.
    m_timeSinceLastUpdatedFollowPoint = m_secondsToUpdateFollowPoint;
    m_turning = false;
    m_spawing = true;
    m_projectileSpawning = false;
    m_projectileHasSpawned = false;
    m_stayInPlace = false;
    m_lastDirection = Vector2.right;
    m_damager.active = false;
    if (spawnsProjectile) {
      m_projectileSpawnDelay = UnityEngine.Random.Range(minProjectileSpawnDelay, maxProjectileSpawnDelay);
    }
    m_animator.Play("spawn", OnSpawn);
  }

  public override System.Collections.Generic.List<EntityPrefabDependency> GetPrefabDependencies() {
    System.Collections.Generic.List<EntityPrefabDependency> list = new System.Collections.Generic.List<EntityPrefabDependency>();
    if (projectile) {
      list.Add(new EntityPrefabDependency(projectile.name, 3));
    }
    return list;
  }

  private void OnSpawn() {
    // A ghost with m_stayInPlace set never turns on its damager here.
    if (!m_stayInPlace) {
      m_damager.active = true;
    }
    m_projectileSpawning = false;
    m_spawing = false;
    if (!m_animator.Play("idle")) {
      DebugConsole.Log("couldn't play idle animation!");
    }
  }

  public override void update(float p_deltaTime) {
    if (!active) {
      return;
    }
    base.update(p_deltaTime);

    if (!m_spawing && !m_projectileSpawning) {
      updateBobble(p_deltaTime);
      if (!m_stayInPlace) {
        updateFollow(p_deltaTime);
      }
    }

    if (spawnsProjectile && !m_projectileSpawning) {
      // The countdown reads GameTime.delta, not p_deltaTime.
      m_projectileSpawnDelay -= GameTime.delta;
      if (m_projectileSpawnDelay <= 0) {
        m_projectileSpawnDelay = UnityEngine.Random.Range(minProjectileSpawnDelay, maxProjectileSpawnDelay);
        m_projectileSpawning = true;
        m_projectileHasSpawned = false;
        m_animator.Play("spawn-projectile");
      }
    }

    if (spawnsProjectile && m_projectileSpawning) {
      // m_projectileHasSpawned limits each animation to one bullet, even when the spawn frame
      // lasts over several updates.
      if (m_animator.CurrentAnimationName.Equals("spawn-projectile") && m_animator.CurrentFrame == spawnProjectileOnFrame && !m_projectileHasSpawned) {
        Bullet bullet = m_gameController.currentRoom.Spawn<Bullet>(EntityType.PROJECTILE, projectile.name, true, true);
        bullet.position = (Vector2)spawnProjectilePoint.position;
        // The bullet is drawn one sorting step above the ghost.
        bullet.sortingOrder = sortingOrder + 1;
        bullet.shootDefault(projectileSpeed, projectileDirection, false, false);
        m_projectileHasSpawned = true;
      }

      if (m_animator.CurrentAnimationName.Equals("spawn-projectile") && m_animator.CurrentFrame == m_animator.GetFrameCount() - 1) {
        m_projectileSpawning = false;
        m_animator.Play("idle");
      }
    }
  }

  private void updateBobble(float p_deltaTime) {
    m_bobbleTime += p_deltaTime;
    // With height 1 and speed 1, the sprite moves between origin.y - 1 and origin.y + 1, with one
    // full cycle about every 6.28 seconds. Its local x is held at 0.
    float newY = origin.y + m_bobbleHeight * Mathf.Sin(m_bobbleSpeed * m_bobbleTime);
    m_renderer.transform.localPosition = new Vector2(0, newY);
  }

  private void updateFollow(float p_deltaTime) {
    // With no player, d stays at 1000, so following goes on toward random points.
    float d = 1000;
    if (m_player != null) {
      d = Vector2.Distance(m_player.position, position);
      // Movement stops while the ghost is within 0.001 of the player.
      if (d < 0.001f) {
        return;
      }
    }

    m_timeSinceLastUpdatedFollowPoint += p_deltaTime;
    if (m_timeSinceLastUpdatedFollowPoint >= m_secondsToUpdateFollowPoint) {
      updateFollowPoint();
    } else if (Vector2.Distance(m_targetFollowPoint, transform.position) <= 0.01f) {
      updateFollowPoint();
    }

    Vector2 diff = (m_targetFollowPoint - position);
    float mag = diff.magnitude;
    Vector2 direction = diff / mag;
    // newDirection is the opposite of the travel direction. A target to the right gives
    // Vector2.left, and its x of -1 becomes scaleX.
    Vector2 newDirection = direction.x > 0 ? Vector2.left : Vector2.right;


    if (newDirection != m_lastDirection) {
      m_turning = true;
      // While "change-direction" plays, m_turning keeps scaleX from changing. The callback clears
      // the flag and goes back to "idle".
      m_animator.Play("change-direction", () => {
        m_turning = false;
        m_animator.Play("idle");
      });
    }

    if (!m_turning && !m_animator.CurrentAnimationName.Equals("idle")) {
      m_animator.Play("idle");
    } else if (!m_turning) {

      scaleX = newDirection.x;
    }


    // Vertical speed is scaled down. With reduction 0.5, direction (0.6, 0.8) becomes (0.6, 0.4)
    // before it is multiplied by m_followSpeed.
    direction.y *= m_followYReduction;
    transform.Translate(direction * m_followSpeed * p_deltaTime);

    m_lastDirection = newDirection;
  }

  private void updateFollowPoint() {
    Player p = m_player;
    float d = 1000;
    if (p != null) {
      m_targetFollowPoint = p.position;
      d = Vector2.Distance(m_targetFollowPoint, position);
    }
    // A player farther than m_chaseRadius, or no player at all, sends the ghost to a random room
    // point.
    if (d > m_chaseRadius) {
      m_targetFollowPoint = m_gameController.currentRoom.getRandomPoint();
    }
    m_timeSinceLastUpdatedFollowPoint = 0;
  }

  public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity) {
    OnGhostDestroyedTutorial();
    base.OnDeath(p_damageInfo, p_entity);
  }

}
