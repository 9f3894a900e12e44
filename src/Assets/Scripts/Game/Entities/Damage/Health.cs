/*
 * Tracks hit points plus armor for one owning entity, with per-damage-type multipliers and an
 * invincibility flag. initialize binds the owner and refills health. damage then asks the owner
 * whether it can be hurt, scales the amount, drains armor before health, and reports the outcome
 * back to the owner through either OnDeath or OnDamaged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Health : HealthData
{
	public bool invincible;

	[NonSerialized]
	public Dictionary<DamageType, float> damageMultipliers = new Dictionary<DamageType, float>();

	[NonSerialized]
	Entity m_entity;

	public Health()
	{
		maxHealth = 1;
		currentHealth = 1;
	}

	// callers test "if (entity.health)"
	public static implicit operator bool(Health p_health)
	{
		return p_health != null;
	}

	public Entity entity { get { return m_entity; } }

	public void initialize(Entity p_entity)
	{
		m_entity = p_entity;
		currentHealth = maxHealth;
		invincible = false;
		if (damageMultipliers == null)
		{
			damageMultipliers = new Dictionary<DamageType, float>();
		}
	}

	public bool damage(DamageInfo p_damageInfo, Entity p_attacker)
	{
		if (p_damageInfo == null || invincible || m_entity == null)
		{
			return false;
		}
		// Armor and health are both at zero, so the owner is already dead and repeat hits are
		// refused.
		if (currentHealth <= 0 && currentArmor <= 0)
		{
			return false;
		}
		if (!m_entity.CanBeDamaged(p_damageInfo, p_attacker))
		{
			return false;
		}

		float multiplier;
		int amount = p_damageInfo.amount;
		if (damageMultipliers != null && damageMultipliers.TryGetValue(p_damageInfo.type, out multiplier))
		{
			// Example: 3 damage with a 0.5 multiplier gives 1.5, which rounds to 2.
			amount = Mathf.RoundToInt(amount * multiplier);
		}
		if (amount > 0)
		{
			// Armor soaks first: with 2 armor and 5 damage, armor drops to 0 and health loses 3.
			int fromArmor = Mathf.Min(currentArmor, amount);
			currentArmor -= fromArmor;
			currentHealth = Mathf.Max(0, currentHealth - (amount - fromArmor));
		}
		Player player = m_entity as Player;
		if (player)
		{
			player.updateHealthAnimated();
		}

		if (currentHealth <= 0 && currentArmor <= 0)
		{
			m_entity.OnDeath(p_damageInfo, p_attacker);
		}
		else
		{
			m_entity.OnDamaged(p_damageInfo, p_attacker);
		}
		// Returns true even when the scaled amount was zero or less, because the hit still reached
		// the owner's callbacks.
		return true;
	}
}
