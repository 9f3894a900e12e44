/*
 * Spawns one effect where this object's trigger touches a wall or floor segment, then waits until
 * canSpawnEffect is set again. It works out which way the surface lies and a contact point, then
 * spawns the effect prefab by name into the current room. A TiledVine is attached to the wall,
 * ceiling or floor; otherwise the effect is positioned and, if it is a TileEffect, oriented.
 * GetPrefabDependencies requests m_poolSize copies of the effect prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileEffectSpawner : MonoBehaviour
{
    public Entity m_effectPrefab;
    public int m_poolSize = 5;

    [HideInInspector]
    public bool canSpawnEffect;
    [HideInInspector]
    public Entity entity;

    private BoxCollider2D m_boxCollider;

    public BoxCollider2D boxCollider
    {
        get
        {
            if (m_boxCollider == null)
            {
                m_boxCollider = GetComponent<BoxCollider2D>();
            }
            return m_boxCollider;
        }
    }

    public List<EntityPrefabDependency> GetPrefabDependencies()
    {
        List<EntityPrefabDependency> dependencies = new List<EntityPrefabDependency>();
        if (m_effectPrefab)
        {
            dependencies.Add(new EntityPrefabDependency(m_effectPrefab.name, m_poolSize));
        }
        return dependencies;
    }

    void OnTriggerEnter2D(Collider2D p_other)
    {
        if (!canSpawnEffect || !m_effectPrefab)
        {
            return;
        }

        WallEntity wall = p_other.GetComponentInParent<WallEntity>();
        // Walls take priority; the floor lookup runs only when no wall is found.
        FloorSegmentEntity floor = wall ? null : p_other.GetComponentInParent<FloorSegmentEntity>();
        if (!wall && !floor)
        {
            return;
        }

        Room room = ApplicationController.Instance.GetController<GameController>().currentRoom;
        Vector2 direction;
        Vector2 point;
        if (wall)
        {
            // direction points from this object toward the surface: a wall at x 1 with this object
            // at x 2 gives Vector2.left. point keeps this object's y on the wall's x.
            direction = wall.position.x < transform.position.x ? Vector2.left : Vector2.right;
            point = new Vector2(wall.position.x, transform.position.y);
        }
        else
        {
            direction = floor.position.y < transform.position.y ? Vector2.down : Vector2.up;
            point = new Vector2(transform.position.x, floor.position.y);
        }

        // The flag is cleared before spawning, so one arming yields only one effect.
        canSpawnEffect = false;
        Entity effect = room.Spawn<Entity>(EntityType.UNDEFINED, m_effectPrefab.name, true, true);

        TiledVine vine = effect as TiledVine;
        if (vine != null)
        {
            if (wall)
            {
                // (int)direction.x is -1 for a wall on the left and 1 for a wall on the right.
                vine.spawnOnWall((int)direction.x);
            }
            else if (direction.y > 0f)
            {
                // A floor segment above this object is treated as a ceiling.
                vine.spawnOnCeiling();
            }
            else
            {
                vine.spawnOnFloor(room.getCurrentFloor(point.y));
            }

            FlashlightEntity flashlight = entity as FlashlightEntity;
            if (flashlight != null)
            {
                flashlight.OnSpawnedTiledVine();
            }
            return;
        }

        effect.position = point;
        TileEffect tileEffect = effect as TileEffect;
        if (tileEffect != null)
        {
            tileEffect.place(direction);
        }
    }
}
