/*
 * A physics-driven grenade that flies through platforms on the way up, lands on solid ground on
 * the way down, and explodes once it has come to rest. After the explosion starts it waits out a
 * delay, spawns a flame pillar on the floor below and arms its damager; the explosion animation's
 * end unsubscribes from the HUD pause events and destroys it. While the HUD is paused the body is
 * frozen and its velocity stored.
 */
using UnityEngine;

public class Grenade : Projectile {

    public Rigidbody2D m_body;

    public LayerMask m_passThroughLayer;
    public LayerMask m_solidLayers;

    public GameObject m_flamePillar;
    public float m_pillarDuration;

    private Vector2 m_velocity;
    private bool m_exploding;
    private RaycastHit2D[] m_hits;
    private float timer;
    private float pillarDelay = 0.3f;


    public override void initialize() {
        base.initialize();

        m_damager.active = false;
        // Paired with the removals in OnExplode.
        m_gameHud.pauseAction += OnPause;
        m_gameHud.unpauseAction += OnUnPause;

        m_exploding = false;

        m_body.GetComponent<Collider2D>().isTrigger = true;
        m_animator.Play("idle");
    }

    public override void shootBody(float p_force, Vector2 p_direction) {
        base.shootBody(p_force, p_direction);
        m_body.AddForce(p_direction * p_force, ForceMode2D.Impulse);
    }

    public override void update(float p_deltaTime) {
        if (!active) {
            return;
        }

        base.update(p_deltaTime);

        if (m_body.velocity.magnitude > 0.1f) {
            // Falling makes it solid so it lands; rising keeps it a trigger unless a solid
            // collider is within 0.25 ahead.
            if (m_body.velocity.y <= 0f) {
                m_body.GetComponent<Collider2D>().isTrigger = false;
            }
            else {
                RaycastHit2D hit = Physics2D.CircleCast(position, 0.1f, m_body.velocity.normalized, 0.25f, m_solidLayers);
                if (hit.collider) {
                    m_body.GetComponent<Collider2D>().isTrigger = false;
                }
                else {
                    m_body.GetComponent<Collider2D>().isTrigger = true;
                }
            }
        }
        else if (!m_body.isKinematic && !m_exploding) {
            m_body.GetComponent<Collider2D>().isTrigger = false;
            explode();
        }

        // The damager doubles as the pillar-spawned flag: it is armed only when the pillar
        // appears, so only one pillar is spawned.
        if (m_exploding && !m_damager.active) {
            // The delay is reduced by GameTime.time each update until it reaches zero.
            pillarDelay -= GameTime.time;
            if (pillarDelay <= 0f) {
                FlamePillar pillar = m_gameController.currentRoom.Spawn<FlamePillar>(EntityType.UNDEFINED, m_flamePillar.name, true, true);
                pillar.position = new Vector2(position.x, m_gameController.currentRoom.getFloorYPos(getFloor()));
                pillar.m_timeUntilDespawn = m_pillarDuration;
                pillar.activate();
                m_damager.active = true;
            }
        }
    }

    private void explode() {
        m_exploding = true;
        AudioController.Play("GhostWorm-BodyDeath");
        m_animator.Play("explosion", OnExplode);
    }

    private void OnExplode() {
        m_gameHud.pauseAction -= OnPause;
        m_gameHud.unpauseAction -= OnUnPause;
        m_exploding = false;
        destroy();
    }

    private void OnPause() {
        if (!active) {
            return;
        }

        if (m_animator) {
            m_animator.paused = true;
        }

        if (m_body) {
            // Stores the velocity so OnUnPause can restore the flight exactly.
            m_velocity = m_body.velocity;
            m_body.isKinematic = true;
            m_body.velocity = Vector2.zero;
        }
    }

    private void OnUnPause() {
        if (!active) {
            return;
        }

        if (m_body) {
            m_body.isKinematic = false;
            m_body.velocity = m_velocity;
        }

        if (m_animator) {
            m_animator.paused = false;
        }
    }


}
