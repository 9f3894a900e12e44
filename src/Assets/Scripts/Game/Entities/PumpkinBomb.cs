/*
 * Runs a pumpkin bomb that, after its spawn animation, either explodes at once or counts down to
 * m_explosionTime. Its animation speeds up as time runs out, and it explodes early if the player
 * comes within 0.5 units. The blast turns the damager on only until frame 4 of the explosion
 * animation and destroys the bomb at frame 9.
 */
using UnityEngine;

public class PumpkinBomb : EnemyEntity {

	public const float TIME_UNTIL_EXPLOSION = 5f;
	public SpriteAnimation m_explosion;
	public bool m_explodeAfterSpawn;
	public float m_explosionTime;

	private float m_explosionTimer;
	private bool m_countDown;

	public override void initialize() {
		base.initialize ();
		m_countDown = false;
		m_explosionTime = TIME_UNTIL_EXPLOSION;
		m_explosionTimer = 0f;
		m_explodeAfterSpawn = false;
		m_damager.active = false;
		m_explosion.gameObject.SetActive(false);
		m_renderer.gameObject.SetActive(true);

		m_animator.Play("spawn", onSpawned);
	}

	public override void applyMeta (string p_meta) {
		base.applyMeta (p_meta);
		float timerLength;
		// A meta string that parses as a float replaces the default 5 s fuse; any other value
		// keeps it.
		if (!string.IsNullOrEmpty(m_meta) && float.TryParse(m_meta, out timerLength))
			m_explosionTime = timerLength;
	}

	private void onSpawned() {
		if (m_explodeAfterSpawn) {
			explode ();
		} else {
			m_countDown = true;
			m_explosionTimer = 0f;
			m_animator.Play ("idle");
		}
	}

	public override void update(float p_deltaTime) {
		if (m_countDown) {
			if (Vector2.Distance(m_player.position, position) <= 0.5f) {
				explode();
				return;
			}
			m_explosionTimer += p_deltaTime;
			// With the default 5 s, the animation runs at 2x speed from 2.5 s and 4x from 3.75 s,
			// and the bomb explodes at 5 s.
			if (m_explosionTimer >= m_explosionTime*0.5f)
				m_animator.speedRatio = 2f;
			if (m_explosionTimer >= m_explosionTime*0.75f)
				m_animator.speedRatio = 4f;
			if (m_explosionTimer >= m_explosionTime)
				explode();
		}
	}

	public void explode() {
		m_countDown = false;
		m_animator.Play("explosion", onExplode);

	}

	private void onExplode() {
		AudioController.Play("PumpkinBomb");
		m_renderer.gameObject.SetActive (false);
		m_damager.active = true;
		m_explosion.gameObject.SetActive (true);
		m_effectsController.ScreenShake(2f);
		m_explosion.Play ("explode", delegate(int frame) {
			if (frame == 4)
				m_damager.active = false;
			if (frame == 9)
				destroy();
		});
	}
}
