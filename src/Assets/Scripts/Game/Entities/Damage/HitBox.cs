using System;
using UnityEngine;

public class HitBox : MonoBehaviour
{
	public Team team;

	Entity m_entity;
	bool m_active = true;
	int m_activations;

	public event Action<Entity> hitEvent;

	public Entity entity { get { return m_entity ? m_entity : GetComponentInParent<Entity>(); } }

	public bool active
	{
		get { return m_active; }
		set
		{
			if (value && !m_active)
			{
				m_activations++;
			}
			m_active = value;
		}
	}

	// a damager that already hit the box may hit it again once it is switched back on
	public int activations { get { return m_activations; } }

	public void initialize(Entity p_entity)
	{
		m_entity = p_entity;
		if (p_entity is Player || p_entity is FlashlightEntity || p_entity is Familiar)
		{
			team = Team.PLAYER;
		}
	}

	// false: refused, the damager may try again
	public bool hit(Damager p_damager)
	{
		Entity target = entity;
		if (!m_active || !target || !target.active)
		{
			return false;
		}
		DamageInfo info = p_damager.damageInfo;
		Entity attacker = p_damager.entity;
		Health health = target.health;
		if (!health || health.invincible || health.entity == null || (health.currentHealth <= 0 && health.currentArmor <= 0)
			|| !health.entity.CanBeDamaged(info, attacker))
		{
			return false;
		}
		// the box's owner hears of the hit before its health takes it (a worm's part counts itself dead first)
		if (hitEvent != null)
		{
			hitEvent(attacker);
		}
		return health.damage(info, attacker);
	}
}
