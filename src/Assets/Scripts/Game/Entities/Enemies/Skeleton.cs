/*
 * Enemy that rises from the ground, then walks back and forth across the room, turning within
 * SIDE_MARGIN of either wall. It starts walking toward x = 0. Its damager stays off until the rise
 * finishes. When it dies it can leave a TileEffect on the floor beneath it, which is why it
 * declares two of that prefab as dependencies.
 */
using System.Collections.Generic;
using UnityEngine;

public class Skeleton : EnemyEntity
{
    public const float SIDE_MARGIN = 0.25f;

    public float m_speed = 0.5f;
    public TileEffect m_tileEffect;

    [HideInInspector]
    public bool cancelSpawningTileEffect;

    float m_direction;
    bool m_rising;

    public override void initialize()
    {
        base.initialize();

        cancelSpawningTileEffect = false;
        // Example: spawned at x = 1.5, it walks left (-1) and scaleX becomes 1.
        m_direction = position.x > 0 ? -1f : 1f;
        scaleX = -m_direction;
        m_rising = true;
        setDamager(false);

        if (m_animator)
        {
            m_animator.Play("spawn", OnRisen);
        }
        else
        {
            OnRisen();
        }
    }

    public override List<EntityPrefabDependency> GetPrefabDependencies()
    {
        List<EntityPrefabDependency> list = new List<EntityPrefabDependency>();
        if (m_tileEffect)
        {
            list.Add(new EntityPrefabDependency(m_tileEffect.name, 2));
        }
        return list;
    }

    void OnRisen()
    {
        // The spawn callback can arrive after the skeleton has died, so it must not re-arm the
        // damager then.
        if (!active)
        {
            return;
        }
        m_rising = false;
        setDamager(true);
        if (m_animator)
        {
            m_animator.Play("walk");
        }
    }

    public override void update(float p_deltaTime)
    {
        if (!active)
        {
            return;
        }
        base.update(p_deltaTime);

        if (m_rising)
        {
            return;
        }

        float x = position.x + m_direction * m_speed * p_deltaTime;
        if ((x >= Room.MAX_X - SIDE_MARGIN && m_direction > 0) || (x <= Room.MIN_X + SIDE_MARGIN && m_direction < 0))
        {
            m_direction = -m_direction;
            scaleX = -m_direction;
        }
        // The clamp keeps it inside the margins even when a single large step overshoots.
        position = new Vector2(Mathf.Clamp(x, Room.MIN_X + SIDE_MARGIN, Room.MAX_X - SIDE_MARGIN), position.y);
    }

    public override void OnDeath(DamageInfo p_damageInfo, Entity p_entity)
    {
        // Checked before base.OnDeath sets m_dying, so at most one tile effect spawns per death;
        // cancelSpawningTileEffect lets other code suppress it.
        if (!m_dying && !killed && m_tileEffect && !cancelSpawningTileEffect && m_gameController.currentRoom != null)
        {
            Room room = m_gameController.currentRoom;
            TileEffect effect = room.Spawn<TileEffect>(EntityType.UNDEFINED, m_tileEffect.name);
            // Placed on the floor line under the skeleton rather than at the skeleton's own y.
            effect.position = new Vector2(position.x, room.getFloorYPos(getFloor()));
            effect.place(Vector2.down);
        }
        base.OnDeath(p_damageInfo, p_entity);
    }
}
