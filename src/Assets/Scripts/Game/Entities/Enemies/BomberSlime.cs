/*
 * Enemy that plays a spawn animation, then crawls along its floor toward the player's x, clamped
 * to plus or minus m_wallX. It explodes when within m_blastDistance of the player or when its fuse
 * runs out. It moves only while the player shares its floor, but the fuse burns whenever it is
 * crawling and active.
 */
using UnityEngine;

public class BomberSlime : EnemyEntity
{
	public float m_speed = 0.75f;
	public float m_fuseTime = 6f;
	public float m_blastDistance = 0.5f;
	public float m_wallX = 2f;

	private float m_fuseTimer;
	private bool m_crawling;
	private bool m_exploding;

	public override void initialize()
	{
		base.initialize();
		m_fuseTimer = m_fuseTime;
		m_crawling = false;
		m_exploding = false;
		m_damager.active = false;
		m_animator.Play("spawn", OnSpawned);
	}

	private void OnSpawned()
	{
		m_crawling = true;
		m_damager.active = true;
		m_animator.Play("idle");
	}

	public override void update(float p_deltaTime)
	{
		base.update(p_deltaTime);

		if (!m_crawling || !active)
			return;

		m_fuseTimer -= p_deltaTime;

		float targetX = Mathf.Clamp(m_player.position.x, -m_wallX, m_wallX);
		if (m_player.getFloor() == getFloor())
		{
			// Positive scaleX faces left: a target to the left gives 1.
			scaleX = targetX < position.x ? 1 : -1;
			position = new Vector2(Mathf.MoveTowards(position.x, targetX, m_speed * p_deltaTime), position.y);

			if (Vector2.Distance(m_player.position, position) <= m_blastDistance)
			{
				explode();
				return;
			}
		}

		if (m_fuseTimer <= 0f)
			explode();
	}

	private void explode()
	{
		// Keeps the sound, screen shake and explode animation from restarting if explode is
		// reached again.
		if (m_exploding)
			return;

		m_exploding = true;
		m_crawling = false;
		// During the blast the slime can no longer be hit, but its damager is switched on so the
		// explosion hurts.
		m_hitBox.active = false;
		m_damager.active = true;
		AudioController.Play("PumpkinBomb");
		m_effectsController.ScreenShake(1f);
		m_animator.Play("explode", () => destroy());
	}
}
