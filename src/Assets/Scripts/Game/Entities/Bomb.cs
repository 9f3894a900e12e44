/*
 * Runs an enemy bomb's life. After its spawn animation it either explodes at once or counts down,
 * speeding its idle animation as time runs out, and an enemy-team bomb explodes early when the
 * player comes close. Exploding hides the body and turns on the damager. Then either a lingering
 * damage area timed by m_damagerTime, or the explosion animation's frames, decide when damage
 * stops and the bomb finishes. finish notifies the death listener once and destroys the bomb.
 */
using UnityEngine;

public class Bomb : EnemyEntity
{
	public const float TIME_UNTIL_EXPLOSION = 5f;
	public const float PLAYER_TRIGGER_DISTANCE = 0.5f;

	public SpriteAnimation m_explosion;
	public SpriteAnimation m_damagerAnimation;
	public float m_damagerTime = 1f;
	public bool m_explodeAfterSpawn;
	public float m_explosionTime;

	[HideInInspector]
	public bool m_useDamagerIdleAnimationOverride;
	[HideInInspector]
	public string m_damagerIdleAnimationOverride;
	[HideInInspector]
	public IDeathListener deathListener;

	private float m_explosionTimer;
	private float m_damagerTimer;
	private bool m_countDown;
	private bool m_exploded;
	private bool m_lingering;

	public override void initialize()
	{
		base.initialize();
		// Every initialize resets the fuse and overrides, so custom values must be set after it.
		m_explosionTime = TIME_UNTIL_EXPLOSION;
		m_explosionTimer = 0f;
		m_countDown = false;
		m_exploded = false;
		m_lingering = false;
		m_useDamagerIdleAnimationOverride = false;
		m_damagerIdleAnimationOverride = string.Empty;
		deathListener = null;

		m_damager.active = false;
		if (m_explosion)
			m_explosion.gameObject.SetActive(false);
		if (m_damagerAnimation)
			m_damagerAnimation.gameObject.SetActive(false);
		m_renderer.gameObject.SetActive(true);

		m_animator.speedRatio = 1f;
		// Countdown and proximity checks start only when the spawn animation completes.
		m_animator.Play("spawn", OnSpawned);
	}

	private void OnSpawned()
	{
		if (m_explodeAfterSpawn)
		{
			explode();
			return;
		}

		m_countDown = true;
		m_explosionTimer = 0f;
		m_animator.Play("idle");
	}

	public override void update(float p_deltaTime)
	{
		if (m_countDown)
		{
			// Only a bomb whose damager is not on the player team triggers on the player, within
			// 0.5 units.
			if (m_damager.team != Team.PLAYER && m_player && Vector2.Distance(m_player.position, position) <= PLAYER_TRIGGER_DISTANCE)
			{
				explode();
				return;
			}

			m_explosionTimer += p_deltaTime;
			// With the default 5 second fuse: 2× speed from 2.5 seconds, 4× from 3.75 seconds, and
			// the explosion at 5 seconds.
			if (m_explosionTimer >= m_explosionTime * 0.75f)
				m_animator.speedRatio = 4f;
			else if (m_explosionTimer >= m_explosionTime * 0.5f)
				m_animator.speedRatio = 2f;

			if (m_explosionTimer >= m_explosionTime)
				explode();
		}

		if (m_lingering)
		{
			m_damagerTimer -= p_deltaTime;
			if (m_damagerTimer <= 0f)
			{
				m_lingering = false;
				m_damager.active = false;
				finish();
			}
		}
	}

	public void explode()
	{
		// The proximity check, the timer and outside callers may all call this; the flag plays the
		// explosion once.
		if (m_exploded)
			return;

		m_exploded = true;
		m_countDown = false;
		m_animator.speedRatio = 1f;
		m_animator.Play("explosion", OnExplode);
	}

	private void OnExplode()
	{
		AudioController.Play("PumpkinBomb");
		m_renderer.gameObject.SetActive(false);
		m_damager.active = true;
		m_effectsController.ScreenShake(2f);

		// With a damage animation, damage stays on for m_damagerTime, and update calls finish when
		// that time runs out.
		if (m_damagerAnimation)
		{
			m_lingering = true;
			m_damagerTimer = m_damagerTime;
			m_damagerAnimation.gameObject.SetActive(true);
			m_damagerAnimation.Play(m_useDamagerIdleAnimationOverride ? m_damagerIdleAnimationOverride : "idle");
		}

		if (m_explosion)
		{
			m_explosion.gameObject.SetActive(true);
			// Frame 4 ends damage unless it is lingering; frame 9 hides the explosion and finishes
			// unless lingering will finish later.
			m_explosion.Play("explode", (int frame) =>
			{
				if (frame == 4 && !m_lingering)
					m_damager.active = false;
				if (frame == 9)
				{
					m_explosion.gameObject.SetActive(false);
					if (!m_lingering)
						finish();
				}
			});
		}
		else if (!m_lingering)
		{
			// With neither animation, damage is switched off and the bomb finishes within this
			// same call.
			m_damager.active = false;
			finish();
		}
	}

	private void finish()
	{
		if (deathListener != null)
		{
			deathListener.OnEntityDeath(this);
			// Cleared after the call, so the listener is notified once.
			deathListener = null;
		}
		destroy();
	}
}
