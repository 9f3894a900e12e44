/*
 * Runs a soul that spawns, picks a floor other than its own, and drifts to the far side of the
 * room at that floor's height. There it plays "transform" while raising its sprite one unit. On
 * the last frame of that animation it spawns an InfernoKnight at the summon point and calls
 * OnDeath on itself. The spawning, summoning and waitForKnightSpawn flags step it through these
 * phases in order.
 */
using System;
using UnityEngine;

public class InfernoKnightSoul : Entity {

  private const float MOVE_SPEED = 2f;
  private const float TRANSFORM_SHIFT_SPEED = 4.166667f;

  private bool spawning;
  private bool summoning;
  private bool waitForKnightSpawn;
  private Vector2 summonPoint;

  public override void initialize() {
    base.initialize();

    spawning = true;
    summoning = false;
    waitForKnightSpawn = false;
    summonPoint = Vector2.zero;

    // The sprite offset is cleared each time the soul initializes.
    m_renderer.transform.localPosition = Vector2.zero;

    damager.active = false;
    m_animator.Play("spawn", OnSpawn);
  }

  public override System.Collections.Generic.List<EntityPrefabDependency> GetPrefabDependencies() {
    return new System.Collections.Generic.List<EntityPrefabDependency>()
    {
      new EntityPrefabDependency(GameDataEditor.GDEItemKeys.Bestiary_InfernoKnight, 2)
    };
  }

  private void OnSpawn() {
    spawning = false;
    damager.active = true;
    m_animator.Play("idle");

    int floor = getFloor();
    // floor starts as the current floor, so the loop always rolls at least once, and it stops only
    // when a floor from 0 to 2 other than the current one comes up.
    while (floor == getFloor()) {
      floor = UnityEngine.Random.Range(0, 3);
    }

    // The summon point is on the side of the room opposite the soul, at x = -2 or 2.
    float x = position.x > 0 ? -2f : 2f;
    float y = m_gameController.currentRoom.getFloorYPos(floor);
    summonPoint = new Vector2(x, y);
  }

  private void spawnKnight() {
    Knight p = m_gameController.currentRoom.Spawn<Knight>(EntityType.ENEMY, GameDataEditor.GDEItemKeys.Bestiary_InfernoKnight, true, false);
    p.position = summonPoint;
    p.fadeOutFirst = true;
    // The Knight's fade settings and facing are set before its initialize call is made.
    p.waitForFirstFadeDuration = 1;
    p.scaleX = summonPoint.x > 0 ? 1 : -1;
    p.initialize();
    OnDeath(null, null);
  }

  public override void update(float p_deltaTime) {
    if (!active) { return; }

    if (!spawning && !summoning && !waitForKnightSpawn) {
      // The soul moves at 2 units per second and snaps to the point once within 0.1 of it.
      position = Vector2.MoveTowards(position, summonPoint, p_deltaTime * MOVE_SPEED);
      if (Vector2.Distance(position, summonPoint) <= 0.1f) {
        position = summonPoint;
        scaleX = summonPoint.x > 0 ? 1 : -1;
        m_animator.Play("transform");
        summoning = true;
        damager.active = false;
      }
    }

    if (summoning) {
      // At about 4.17 units per second, the sprite rises the one unit in roughly 0.24 seconds.
      m_renderer.transform.localPosition = Vector2.MoveTowards(m_renderer.transform.localPosition, Vector2.up, TRANSFORM_SHIFT_SPEED * p_deltaTime);
      if (Vector2.Distance(m_renderer.transform.localPosition, Vector2.up) <= 0.1f) {
        m_renderer.transform.localPosition = Vector2.up;
        summoning = false;
        waitForKnightSpawn = true;
      }
    }

    // The Knight appears only on the last frame of the current animation.
    if (waitForKnightSpawn && m_animator.CurrentFrame == m_animator.CurrentFrameCount - 1) {
      waitForKnightSpawn = false;
      spawnKnight();
    }
  }
}
