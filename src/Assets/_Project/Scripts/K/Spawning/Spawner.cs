/*
 * Spawns one prefab type for a wave, up to m_maxCount alive at a time, at most once per
 * m_timeBetweenSpawns. The spawner does not spawn directly. When update finds it is ready, it sets
 * m_waitingToSpawn and enqueues itself on the wave's queue. The wave later dequeues it and calls
 * spawnEntity, which clears the flag, picks a spawn point, places and initializes the entity, and
 * records it by floor. Two placement modes are optional: per-floor caps across four floor point
 * lists, or occupancy flags that stop two living entities from sharing a point. OnEntityDestroyed
 * undoes the bookkeeping, and kill calls OnDeath on every entity still tracked.
 */
using System.Collections.Generic;
using System.Linq;
using GameDataEditor;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public EntityType entityType = EntityType.ENEMY;
    public bool m_enabled;
    public bool m_isInBestiary = true;
    public string prefabName;
    public bool m_neverSpawnInSamePosition;
    public string m_entityKey;
    public int m_maxCount;
    public float m_timeBetweenSpawns;
    public string m_meta;
    public List<Transform> m_spawnPoints;
    [Header("Floor Settings")]
    public bool m_usesFloorCountSettings;
    public int m_floorMaxCount;
    public List<Transform> m_floor1SpawnPoints;
    public List<Transform> m_floor2SpawnPoints;
    public List<Transform> m_floor3SpawnPoints;
    public List<Transform> m_floor4SpawnPoints;

    public List<List<Entity>> m_entitiesByFloor;

    protected int m_currentCount;
    protected float m_timeSinceLastSpawn;

    protected List<int> m_floorCounts;
    protected List<bool> m_floorsFull;
    protected List<List<Transform>> m_floorSpawnPoints;
    protected List<bool> m_locationsFilled;
    protected Dictionary<Entity, Transform> m_entitySpawnPoints;

    protected GDEBestiaryData m_entity;
    protected Wave m_wave;

    protected GameController gameController;
    protected bool m_waitingToSpawn;

    public virtual void initialize(Wave p_wave)
    {
        m_wave = p_wave;
        m_waitingToSpawn = false;
        // The elapsed time starts at the full interval, so the spawner is ready on its first
        // enabled update.
        m_timeSinceLastSpawn = m_timeBetweenSpawns;
        // Null entries are removed so that random index picks only ever return real transforms.
        m_spawnPoints.RemoveAll(x => x == null);
        gameController = ApplicationController.Instance.GetController<GameController>();
        if (m_isInBestiary)
            m_entity = new GDEBestiaryData(m_entityKey);
        m_entitiesByFloor = new List<List<Entity>>();
        // Four floor buckets are always made. getFloor results are used directly as indices, so
        // they must be 0 to 3.
        for (int i = 0; i < 4; i++)
            m_entitiesByFloor.Add(new List<Entity>());

        if (m_usesFloorCountSettings)
        {
            m_floorCounts = new List<int>();
            for (int i = 0; i < 4; i++)
                m_floorCounts.Add(0);

            m_floorsFull = new List<bool>();
            for (int i = 0; i < 4; i++)
                m_floorsFull.Add(false);

            m_floorSpawnPoints = new List<List<Transform>>() { m_floor1SpawnPoints, m_floor2SpawnPoints, m_floor3SpawnPoints, m_floor4SpawnPoints };
            // A floor with no spawn points counts as full from the start and is never chosen.
            for (int i = 0; i < m_floorsFull.Count; i++)
                m_floorsFull[i] = m_floorSpawnPoints[i].Count <= 0;
        }

        if (m_neverSpawnInSamePosition)
        {
            m_locationsFilled = new List<bool>();
            for ( int i = 0; i < m_spawnPoints.Count; i++)
                m_locationsFilled.Add(false);
            m_entitySpawnPoints = new Dictionary<Entity, Transform>();
        }
    }

    public virtual void CreatePool()
    {
    }

    public virtual void update(float p_deltaTime)
    {
        if (!m_enabled) return;
        if (m_waitingToSpawn) return;
        // Neither the timer nor queueing runs while the live count is at the cap.
        if (m_currentCount >= m_maxCount) return;

        m_timeSinceLastSpawn += p_deltaTime;

        if (m_timeSinceLastSpawn >= m_timeBetweenSpawns)
        {
            if (m_usesFloorCountSettings)
            {
                // When every floor is full, the spawner returns without queueing. The timer keeps
                // running, so it queues on the first update after a floor frees up. With floor
                // caps on, the occupancy check below is not applied.
                if (!m_floorsFull.Any(x => !x))
                    return;
            }
            else if (m_neverSpawnInSamePosition && !m_locationsFilled.Any(x => !x))
                return;

            // The flag blocks re-queueing until spawnEntity runs, so each spawner sits in the
            // queue at most once.
            m_waitingToSpawn = true;
            m_wave.queuedSpawners.Enqueue(this);
        }
    }

    public virtual void spawnEntity()
    {
        // The flag is cleared before anything can fail, so the spawner can queue again even when
        // the spawn returns null.
        m_waitingToSpawn = false;
        Transform spawnPoint = getSpawnPoint();

        Entity entity = gameController.currentRoom.Spawn<Entity>(entityType, prefabName, true, false);

        if (entity == null)
        {
            DebugConsole.LogWarningFormat("Entity {0} is null.[SpawnerID={1}]", prefabName, name);
            return;
        }

        entity.position = spawnPoint.position;
        entity.initialize();
        entity.spawner = this;

        if (entityType == EntityType.ENEMY || entityType == EntityType.BOSS)
        {
            EnemyEntity enemy = entity.GetComponent<EnemyEntity>();
            enemy.applyMeta(m_meta);
        }

        if (m_usesFloorCountSettings)
        {
            // The floor counter is bumped using the floor the entity reports from its new
            // position, not the floor that was rolled.
            m_floorCounts[entity.getFloor()]++;
            reevaluateFloorFullness();
        }

        if (m_neverSpawnInSamePosition)
            m_entitySpawnPoints[entity] = spawnPoint;

        m_entitiesByFloor[entity.getFloor()].Add(entity);
        m_currentCount++;
        m_timeSinceLastSpawn = 0;
        if (prefabName.Equals("BonBonProjectile"))
            DebugConsole.LogFormat("Count {0}", m_currentCount);
    }

    public virtual Transform getSpawnPoint()
    {
        Transform spawnPoint = null;

        // Floors and points are drawn at random until a floor with points that is not full comes
        // up. update only queues the spawner when at least one such floor exists.
        if (m_usesFloorCountSettings)
        {
            while (spawnPoint == null)
            {
                int rolledFloor = Random.Range(0, 4);

                if (m_floorSpawnPoints[rolledFloor].Count > 0 && !m_floorsFull[rolledFloor])
                    spawnPoint = m_floorSpawnPoints[rolledFloor][Random.Range(0, m_floorSpawnPoints[rolledFloor].Count)];
            }
        }
        else if (m_neverSpawnInSamePosition)
        {
            while (spawnPoint == null)
            {
                // Indices are drawn until a free one is found. That point is then marked filled
                // until the entity spawned there is destroyed.
                int rolledFloor = Random.Range(0, m_spawnPoints.Count);
                if (!m_locationsFilled[rolledFloor])
                {
                    spawnPoint = m_spawnPoints[rolledFloor];
                    m_locationsFilled[rolledFloor] = true;
                }
            }
        }
        else
            spawnPoint = m_spawnPoints[Random.Range(0, m_spawnPoints.Count)];

        return spawnPoint;
    }

    public virtual void reevaluateFloorFullness()
    {
        for (int i = 0; i < m_floorCounts.Count; i++)
            m_floorsFull[i] = m_floorSpawnPoints[i].Count <= 0 || m_floorCounts[i] >= m_floorMaxCount;
    }

    public virtual void OnEntityDestroyed(Entity p_entity)
    {
        m_currentCount--;
        if (m_usesFloorCountSettings)
        {
            // The floor is read again from the entity's current position, which must match the
            // floor it was counted on, or the counts drift.
            m_floorCounts[p_entity.getFloor()]--;
            reevaluateFloorFullness();
        }
        for (int i = 0; i < m_entitiesByFloor.Count; i++)
            m_entitiesByFloor[i].Remove(p_entity);

        if (m_neverSpawnInSamePosition)
        {
            Transform spawnedAt;
            if (m_entitySpawnPoints.TryGetValue(p_entity, out spawnedAt))
            {
                m_entitySpawnPoints.Remove(p_entity);
                // The occupied flag is cleared by looking up the index of the point the entity was
                // spawned at.
                int entityIndex = m_spawnPoints.IndexOf(spawnedAt);
                if (entityIndex >= 0)
                    m_locationsFilled[entityIndex] = false;
            }
        }
    }
    public virtual void kill()
    {
        // Calling kill before initialize does nothing.
        if (m_entitiesByFloor == null) return;
        for (int i = 0; i < m_entitiesByFloor.Count; i++)
            for (int j = m_entitiesByFloor[i].Count - 1; j >= 0; j--)
                m_entitiesByFloor[i][j].OnDeath(null, null);
    }
}
