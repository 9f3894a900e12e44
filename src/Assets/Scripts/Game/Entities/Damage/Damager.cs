/*
 * Deals damage through 2D triggers. On enter and on stay against a HitBox of another team, it
 * calls hit and remembers the box's activation count. It then skips that box until the count
 * changes, the box leaves the trigger, or the damager is deactivated. The owning entity receives
 * OnDidDamage for each accepted hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class Damager : MonoBehaviour
{
	public Team team;
	public DamageInfo damageInfo = new DamageInfo();

	Entity m_entity;
	bool m_active = true;
	BoxCollider2D m_boxCollider;
	CircleCollider2D m_circleCollider;
	readonly Dictionary<HitBox, int> m_hit = new Dictionary<HitBox, int>(); // hit box -> its activations when hit

	/// <summary>
	/// Falls back to a parent lookup when initialize has not been given an entity.
	/// </summary>
	public Entity entity { get { return m_entity ? m_entity : GetComponentInParent<Entity>(); } }

	public bool active
	{
		get { return m_active; }
		set
		{
			m_active = value;
			if (!value)
			{
				// Forgetting past hits on deactivation lets the same boxes be hit again on the
				// next activation.
				m_hit.Clear();
			}
		}
	}

	public BoxCollider2D boxCollider
	{
		get
		{
			if (!m_boxCollider) m_boxCollider = GetComponent<BoxCollider2D>();
			return m_boxCollider;
		}
	}

	public CircleCollider2D circleCollider
	{
		get
		{
			if (!m_circleCollider) m_circleCollider = GetComponent<CircleCollider2D>();
			return m_circleCollider;
		}
	}

	public bool isBox { get { return boxCollider != null; } }

	public void initialize(Entity p_entity)
	{
		m_entity = p_entity;
		m_hit.Clear();
		// Forces the player team for these entity types; all others keep the team set on the
		// component.
		if (p_entity is Player || p_entity is FlashlightEntity || p_entity is Familiar)
		{
			team = Team.PLAYER;
		}
	}

	void OnTriggerEnter2D(Collider2D p_other)
	{
		tryHit(p_other);
	}

	void OnTriggerStay2D(Collider2D p_other)
	{
		// Retrying while overlapping lets a box still inside be hit again once its activations
		// change.
		tryHit(p_other);
	}

	void OnTriggerExit2D(Collider2D p_other)
	{
		HitBox hitBox = p_other.GetComponent<HitBox>();
		if (hitBox)
		{
			m_hit.Remove(hitBox);
		}
	}

	void tryHit(Collider2D p_other)
	{
		if (!m_active || !enabled)
		{
			return;
		}
		HitBox hitBox = p_other.GetComponent<HitBox>();
		int activations;
		// Skips non-hit-box colliders, same-team boxes, and boxes already hit at their current
		// activation count.
		if (!hitBox || hitBox.team == team || (m_hit.TryGetValue(hitBox, out activations) && activations == hitBox.activations))
		{
			return;
		}
		Entity owner = entity;
		// An inactive owner deals no damage, and an owner can't hit its own hit box.
		if (owner && (!owner.active || hitBox.entity == owner))
		{
			return;
		}
		// A hit is recorded only when hit returns true, so a rejected hit is retried on the next
		// stay.
		if (hitBox.hit(this))
		{
			m_hit[hitBox] = hitBox.activations;
			if (owner)
			{
				owner.OnDidDamage(hitBox);
			}
		}
	}
}
