/*
 * Base for enemies: ties an entity to its bestiary record and handles its death. OnDeath runs
 * once: it disables the entity, its damager and its hit box. When damage info is present it then
 * calls OnDefeated for bestiary, daily-challenge, achievement, pickup and room bookkeeping, and
 * finally plays a death animation that ends in destroy. Subclasses adjust this through the
 * protected flags, which initialize resets.
 */
using UnityEngine;
using GameDataEditor;

public class EnemyEntity : Entity
{
	protected GDEBestiaryData m_bestiaryData;
	protected bool m_spawnsPickups = true;
	protected bool m_facePlayerOnDeath = true;
	protected string m_deathSound;
	protected bool m_dying;

	public override EntityType EntityType { get { return EntityType.ENEMY; } }

	public GDEBestiaryData bestiaryData { get { return m_bestiaryData; } }

	public void setBeastiaryData(GDEBestiaryData p_data)
	{
		m_bestiaryData = p_data;
		if (m_damager && p_data != null)
		{
			// The damager's damage id is the bestiary key; it is set here and again in initialize,
			// so it holds after a re-initialize.
			m_damager.damageInfo.id = p_data.Key;
		}
	}

	public override void initialize()
	{
		base.initialize();
		m_dying = false;
		m_spawnsPickups = true;
		m_facePlayerOnDeath = true;
		if (m_bestiaryData != null && m_damager)
		{
			m_damager.damageInfo.id = m_bestiaryData.Key;
		}
	}

	public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
	{
		// m_dying and killed turn repeat death calls, such as a second lethal hit or a call after
		// destroy, into no-ops.
		if (m_dying || killed)
		{
			return;
		}
		m_dying = true;
		active = false;
		if (m_damager) m_damager.active = false;
		if (m_hitBox) m_hitBox.active = false;

		// killed by something (not just cleared away with the room)
		if (p_damageInfo != null)
		{
			OnDefeated(p_entity);
		}

		if (!string.IsNullOrEmpty(m_deathSound))
		{
			AudioController.Play(m_deathSound);
		}

		if (m_facePlayerOnDeath && m_player)
		{
			// Turns toward the player before dying, with positive scaleX meaning facing left.
			scaleX = m_player.position.x < position.x ? 1 : -1;
		}

		if (m_animator && gameObject.activeInHierarchy)
		{
			m_animator.Play("death", () => destroy());
		}
		else
		{
			destroy();
		}
	}

	protected virtual void OnDefeated(Entity p_entity)
	{
		if (m_bestiaryData != null && m_dataController != null)
		{
			PlayerData playerData = m_dataController.playerData;
			playerData.totalEnemiesDefeated++;
			BeastiaryState state = playerData.beastiaryData.GetBestiaryState(m_bestiaryData.Key);
			if (state != null)
			{
				// The first defeat marks the entry seen and new; later defeats leave both flags
				// alone.
				if (!state.seen)
				{
					state.seen = true;
					state.isNew = true;
				}
				DailyChallengeController dailies = Singleton<ApplicationController>.Instance.GetController<DailyChallengeController>();
				if (dailies != null)
				{
					dailies.OnDefeatGhost(m_bestiaryData.Key);
				}
			}
			if (m_achievementController != null)
			{
				m_achievementController.OnEnemyDefeated();
			}
		}

		if (m_spawnsPickups && m_entityController != null && m_gameController != null && m_gameController.currentRoom != null)
		{
			// Pickups fly away from the killer and upward; example: a killer 1 unit to the left
			// gives direction (1, 1).
			Vector2 away = p_entity ? position - p_entity.position : Vector2.up;
			m_entityController.spawnPickup(away + Vector2.up, position);
		}

		// The EntityType check lets subclasses that report a different type skip notifying the
		// room.
		if (EntityType == EntityType.ENEMY && m_gameController != null && m_gameController.currentRoom != null)
		{
			m_gameController.currentRoom.OnDestroyedEntity(this);
		}
	}

	public virtual void fallToNextFloor()
	{
		if (m_gameController == null || m_gameController.currentRoom == null)
		{
			return;
		}
		int floor = getFloor();
		// There is no floor below floor 0, so the enemy stays where it is.
		if (floor <= 0)
		{
			return;
		}
		position = new Vector2(position.x, m_gameController.currentRoom.getFloorYPos(floor - 1));
	}
}
