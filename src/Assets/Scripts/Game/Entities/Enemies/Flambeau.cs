/*
 * Runs an enemy that appears with a lantern, fades in, then walks back and forth between two side
 * limits. At each limit it turns around and casts a flame projectile. initialize starts the
 * lantern "spawn" animation. Its callback begins the fade-in, and the end of the fade-in enables
 * damage and movement. While m_isCasting is set, update skips movement until frame 17 of the
 * "spawn-flame" animation clears it.
 */
using UnityEngine;

public class Flambeau : EnemyEntity {
  public float m_speed;
  public SpriteAnimation m_lantern;
  public FlambeauFlame m_flambeauFlame; //projectile
  public Transform m_flameSpawnPoint;
  public float m_shootSpeed;
  private bool m_isSpawning;
  private bool m_isCasting;
  private bool m_isFadingIn;
  private Vector2 m_direction;

  private float m_sideLimit;
  DG.Tweening.Tweener m_fadeInTween;

  public override void initialize() {
    base.initialize();
    active = true;
    m_sideLimit = 1.6f;
    m_isSpawning = true;
    m_isCasting = false;
    m_isFadingIn = false;
    // It always starts walking toward x = 0, so a Flambeau placed at x = 1 starts moving left.
    // When moving right the sprite is mirrored with scaleX -1.
    m_direction = position.x > 0 ? Vector2.left : Vector2.right;
    scaleX = m_direction.x > 0 ? -1 : 1;
    damager.active = false;
    hitBox.active = true;
    alpha = 0;
    shadowAlpha = 0;
    m_lantern.SetActive(true);
    m_lantern.Play("spawn", OnLanternSpawn);

  }

  private void OnLanternSpawn() {
    // The entity can be killed while the lantern animation plays, so the fade-in is skipped once
    // it is inactive.
    if (!active) {
      DebugConsole.LogWarning("Flambeau killed before spawned in!");
      return;
    }

    m_lantern.Play("idle");
    m_animator.Play("idle-no-lantern");
    m_isFadingIn = true;
  }

  public override System.Collections.Generic.List<EntityPrefabDependency> GetPrefabDependencies() {
    // Up to 5 flame projectiles are requested for pooling.
    return new System.Collections.Generic.List<EntityPrefabDependency>()
    {
      new EntityPrefabDependency(m_flambeauFlame.name, 5)
    };
  }

  public override void update(float p_deltaTime) {
    if (!active) {
      return;
    }
    base.update(p_deltaTime);
    if (m_isFadingIn) {
      updateFadeIn(p_deltaTime);
    } else if (!m_isSpawning && !m_isCasting) {
      updateMove(p_deltaTime);
    }
  }


  private void updateFadeIn(float p_deltaTime) {
    // At 2 units per second, alpha goes from 0 to 1 in 0.5 seconds.
    float speed = 2f;
    alpha = Mathf.MoveTowards(alpha, 1, p_deltaTime * speed);
    shadowAlpha = Mathf.MoveTowards(shadowAlpha, 1, p_deltaTime * speed);
    if (alpha >= 1) {
      alpha = 1;
      shadowAlpha = 1;
      m_isFadingIn = false;
      m_isSpawning = false;
      m_damager.active = true;
      m_hitBox.active = true;
      m_animator.Play("idle");
      m_lantern.SetActive(false);
    }
  }

  private void updateMove(float p_deltaTime) {
    // Walking left past x = -1.6 casts with direction 1, and walking right past 1.6 casts with -1.
    if (m_direction.Equals(Vector2.left) && position.x <= -m_sideLimit) {
      cast(1);
    } else if (m_direction.Equals(Vector2.right) && position.x >= m_sideLimit) {
      cast(-1);
    }
    // cast has already flipped m_direction, so on the frame of the turn the step is taken in the
    // new direction, back inside the limit.
    transform.Translate(m_direction * m_speed * p_deltaTime);
  }

  private void cast(float p_intialDir) {
    m_isCasting = true;
    m_direction = m_direction.Equals(Vector2.left) ? Vector2.right : Vector2.left;
    m_animator.Play("spawn-flame", (frame) => {
      if (frame == 9) {
        Room room = m_gameController.currentRoom;
        // The flame spawns on frame 9, and frame 17 ends the cast so walking can resume.
        FlambeauFlame flame = room.Spawn<FlambeauFlame>(EntityType.PROJECTILE, m_flambeauFlame.name, true, true);
        flame.position = (Vector2)m_flameSpawnPoint.position;
        flame.shoot(m_shootSpeed, Vector2.down, p_intialDir);
      } else if (frame == 17) {
        m_isCasting = false;
        m_animator.Play("idle");
        // The facing is set again only when the cast ends, so the sprite keeps its old facing
        // while the flame is cast.
        if (m_direction.Equals(Vector2.right)) {
          transform.localScale = new Vector3(-1, 1, 1);
        } else {
          transform.localScale = Vector3.one;
        }
      }
    });
  }

  public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity) {
    alpha = 1;
    shadowAlpha = 1;
    m_lantern.SetActive(false);
    base.OnDeath(p_damageInfo, p_entity);
  }
}
