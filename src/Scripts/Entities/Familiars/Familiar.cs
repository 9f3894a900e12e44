/*
 * Base for companion entities: spawn and despawn play their animations, and despawn ends in
 * destroy. getRandomEnemy gathers targets from the pooled enemies and bosses, and the three
 * setters switch the sorting layer.
 */
using System.Collections.Generic;
using UnityEngine;

public class Familiar : Entity
{
	public int sortingOffset = 1;

	public override EntityType EntityType { get { return EntityType.FAMILIAR; } }

	public virtual void spawn()
	{
		active = true;
		if (m_animator)
		{
			m_animator.Play("spawn", () => m_animator.Play("idle"));
		}
	}

	public virtual void despawn()
	{
		if (m_damager) m_damager.active = false;
		// When the object is not active in the hierarchy, the despawn animation is skipped and the
		// familiar is destroyed at once.
		if (m_animator && gameObject.activeInHierarchy)
		{
			m_animator.Play("despawn", () => destroy());
		}
		else
		{
			destroy();
		}
	}

	public virtual Entity getRandomEnemy()
	{
		List<Entity> enemies = new List<Entity>();
		addLiving(EntityType.ENEMY, enemies);
		addLiving(EntityType.BOSS, enemies);
		// Returns null when nothing qualifies, so callers must check.
		if (enemies.Count == 0)
		{
			return null;
		}
		return enemies[Random.Range(0, enemies.Count)];
	}

	static void addLiving(EntityType p_type, List<Entity> p_list)
	{
		if (PoolController.poolGroupMap == null || !PoolController.poolGroupMap.ContainsKey(p_type))
		{
			return;
		}
		List<ObjectPool> pools = PoolController.poolGroupMap[p_type].poolList;
		for (int i = 0; i < pools.Count; i++)
		{
			for (int j = 0; j < pools[i].spawned.Count; j++)
			{
				GameObject obj = pools[i].spawned[j];
				Entity entity = obj ? obj.GetComponent<Entity>() : null;
				// An entity counts as a target only if it is active, not killed and has an active
				// hit box.
				if (entity && entity.active && !entity.killed && entity.hitBox && entity.hitBox.active)
				{
					p_list.Add(entity);
				}
			}
		}
	}

	public void setToForeground()
	{
		sortingLayer = "UI";
	}

	public void setToMidground()
	{
		sortingLayer = "Default-Midground";
	}

	public void setToDefaultLayer()
	{
		sortingLayer = "Default";
	}
}
