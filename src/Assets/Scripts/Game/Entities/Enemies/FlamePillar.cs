/*
 * Runs a flame hazard that plays "spawn", stays in "idle" for m_timeUntilDespawn seconds, then
 * plays "despawn" and hides itself. It starts either from activate or after m_timeToActivate
 * counts down. A climber pillar spawns one more pillar on frame climbFrame of its idle animation.
 * Each new pillar carries climbCount minus one, so the pillars creep along the ground and turn up
 * walls or floors they hit. Pillars spawned this way die once their despawn animation ends.
 */
using UnityEngine;

public class FlamePillar : Entity {
  public const float TIME_UNTIL_DESPAWN = 0.5f;
  public bool m_deathAfterDespawn;
  public bool m_activateAfterTime;
  public float m_timeToActivate;
  public int climbFrame;
  public LayerMask climbLayers;

  [HideInInspector]
  public bool climber;
  [HideInInspector]
  public Vector2 climbDirection;
  [HideInInspector]
  public Vector2 groundDirection;
  [HideInInspector]
  public int climbCount;
  [HideInInspector]
  public float m_timeUntilDespawn;

  bool m_spawnedClimber;
  bool m_updateDespawnTimer;
  float m_despawnTimer;
  bool m_activated;

  public bool activated { get { return m_activated; } }

  public override void initialize() {
    base.initialize();
    m_activated = false;
    m_updateDespawnTimer = false;
    m_damager.gameObject.SetActive(false);
    m_deathAfterDespawn = false;
    // The despawn time goes back to 0.5 seconds on each initialize.
    m_timeUntilDespawn = TIME_UNTIL_DESPAWN;
    climber = false;
    climbCount = 0;
    climbDirection = Vector2.zero;
    groundDirection = Vector2.zero;
    m_spawnedClimber = false;
    // A narrow damager box (under 0.3 wide) is raised by 0.25.
    if (m_damager.boxCollider.size.x < 0.3f) {
      m_damager.boxCollider.offset = new Vector2(0, 0.25f);
    }
    this.rotation = 0;
  }

  public void activate() {
    gameObject.SetActive(true);
    m_activated = true;
    m_animator.Play("spawn", OnSpawn);
  }

  private void OnSpawn() {
    m_animator.Play("idle");
    m_damager.gameObject.SetActive(true);
    m_despawnTimer = 0;
    m_updateDespawnTimer = true;
  }

  private void OnDespawn() {
    m_activated = false;
    gameObject.SetActive(false);
    if (m_deathAfterDespawn) {
      // OnDeath is called with null damage info and a null source.
      OnDeath(null, null);
    }
  }
  public override void update(float p_deltaTime) {
    if (m_updateDespawnTimer) {
      m_despawnTimer += p_deltaTime;
      if (m_despawnTimer >= m_timeUntilDespawn) {
        m_damager.gameObject.SetActive(true);
        m_updateDespawnTimer = false;
        m_animator.Play("despawn", OnDespawn);
      }
    }

    if (m_activateAfterTime) {
      m_timeToActivate -= p_deltaTime;
      if (m_timeToActivate <= 0) {
        m_activateAfterTime = false;
        activate();
      }
    }


    // m_spawnedClimber makes each pillar spawn at most one successor.
    if (climber && !m_spawnedClimber && m_animator.CurrentAnimationName.Equals("idle")) {
      if (m_animator.CurrentFrame == climbFrame) {
        m_spawnedClimber = true;
        // Turning queriesStartInColliders off keeps the ray from hitting colliders it starts
        // inside. It is turned back on right after the cast.
        Physics2D.queriesStartInColliders = false;
        // The ray starts 0.03125 against groundDirection and looks 0.5 ahead along climbDirection.
        RaycastHit2D hit = Physics2D.Raycast(position - groundDirection * 0.03125f, climbDirection, 0.5f, climbLayers);
        Physics2D.queriesStartInColliders = true;
        // The chain stops when another FlamePillar-tagged collider lies ahead.
        if (hit && hit.transform != m_damager.transform && hit.collider.tag.Equals("FlamePillar")) {
          return;
        }
        Vector2 spawnPoint, newGroundDirection, newClimbDirection;
        if (hit && (hit.collider.tag.Equals("Floor") || hit.collider.tag.Equals("Wall"))) {
          //slide flame pillar up side
          newGroundDirection = climbDirection;
          newClimbDirection = -groundDirection;
          spawnPoint = hit.point + newClimbDirection * 0.5f;
        } else {
          spawnPoint = position + climbDirection * 0.5f;
          newGroundDirection = groundDirection;
          newClimbDirection = climbDirection;
        }
        FlamePillar newClimber = m_gameController.currentRoom.Spawn<FlamePillar>(EntityType.UNDEFINED, name, true, true);
        newClimber.position = spawnPoint;
        // The rotation lines the pillar up with its ground. Ground (0,-1) gives -90 + 90 = 0
        // degrees, and ground (1,0) gives 90 degrees.
        newClimber.rotation = Mathf.Atan2(newGroundDirection.y, newGroundDirection.x) * Mathf.Rad2Deg + 90;
        // A climbCount of 3 spawns a chain of three more pillars, with counts 2, 1 and 0. The last
        // of them is not a climber.
        newClimber.climber = climbCount - 1 > 0;
        newClimber.climbDirection = newClimbDirection;
        newClimber.groundDirection = newGroundDirection;
        newClimber.climbCount = climbCount - 1;
        newClimber.m_deathAfterDespawn = true;
        newClimber.m_activateAfterTime = false;

        // A pillar whose ground points up gets its damager box offset by 0.75.
        if (newGroundDirection.y > 0) {
          newClimber.damager.boxCollider.offset = new Vector2(0, 0.75f);
        }

        newClimber.activate();
      }
    }
  }
}
