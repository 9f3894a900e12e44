using System;
using UnityEngine;

// The part of an entity that can be hurt: a collider that damagers of the other team hit.
public class HitBox : MonoBehaviour
{
	public Team team;

	Entity m_entity;
	bool m_active = true;
	int m_activations;

	// Raised with the attacker when a hit lands on this box, just before its health takes it.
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

	// How many times it was switched back on: a damager that already hit it may hit it again after that.
	public int activations { get { return m_activations; } }

	// The player, its flashlight and its familiars are always on the player's team.
	public void initialize(Entity p_entity)
	{
		m_entity = p_entity;
		if (p_entity is Player || p_entity is FlashlightEntity || p_entity is Familiar)
		{
			team = Team.PLAYER;
		}
	}

	// A damager reached this box. Returns whether the hit landed (false: refused, may be tried again).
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
