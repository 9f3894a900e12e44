/*
 * A fire projectile that stays harmless during its spawn animation, then drifts along a set
 * direction while swaying sideways around the X where shoot was called, and burns out on contact
 * or damage. shoot must set speed, direction and sway before it moves.
 */
using UnityEngine;

public class FlambeauFlame : Projectile {

    public LayerMask m_collisionLayer;

    private float m_speed;
    private Vector2 m_direction;
    private float m_oscillateDir;
    private float m_initialOscillateDir;
    private float m_delta;
    private bool m_isSpawning;
    private float m_originX;

    public override void initialize() {
        base.initialize();

        m_isSpawning = true;
        m_originX = position.x;

        TomUtils.SetActive(m_damager, false);

        m_animator.Play("spawn", () => {
            m_isSpawning = false;
            m_animator.Play("idle");
            TomUtils.SetActive(m_damager, true);
        });
    }

    public override void update(float p_deltaTime) {

        if (active && !m_isSpawning) {

            // Probes only half of this frame's step ahead.
            RaycastHit2D hit = Physics2D.Raycast(position, m_direction, m_speed * 0.5f * p_deltaTime, m_collisionLayer);
            if (hit.transform != null && hit.transform != this.transform) {
                explode();
            }
            else {
                m_delta += p_deltaTime;
                // Sway is 0.5 * sin(elapsed) times the initial direction: with 1, X moves between
                // origin - 0.5 and origin + 0.5.
                m_oscillateDir = Mathf.Sin(m_delta) * 0.5f * m_initialOscillateDir;

                position += m_direction * m_speed * p_deltaTime;
                // X is replaced by the sway offset, so only Y follows the travel direction.
                position = new Vector2(m_originX + m_oscillateDir, position.y);
            }
        }
    }

    public override void OnDidDamage(HitBox p_hitBox) {
        explode();
    }

    public void explode() {
        m_speed = 0f;
        active = false;
        TomUtils.SetActive(m_damager, false);
        m_animator.Play("burnout", destroy);
    }

    public void shoot(float p_speed, Vector2 p_direction, float p_intialOscillateDir) {
        AudioController.Play("FireSpirit-SpawnSparks");
        m_speed = p_speed;
        m_direction = p_direction;
        m_initialOscillateDir = p_intialOscillateDir;
        m_originX = position.x;
        m_delta = 0f;
    }

}
