/*
 * Groups the spawners and event behaviours that make up one wave of a room. initialize stores the
 * room, creates the spawn queue and initializes each event behaviour. The Load coroutine creates
 * object pools one per frame. While the wave is enabled and the state is gameplay or tutorial
 * gameplay, Update takes one queued spawner per frame and lets it spawn. OnWaveStart enables the
 * wave, starts its events and kills the entities of killSpawners. OnWaveEnd disables it and ends
 * its events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Wave : MonoBehaviour
{
    public int defeatedEnemyCountActivation;
    public List<Spawner> spawners;
    public List<Spawner> killSpawners;
    public List<WaveEventBehaviour> waveEventBehaviours;
    public Queue<Spawner> queuedSpawners;
    protected bool m_enabled;
    protected Room m_room;
    protected StateController m_stateController;

    public Room room
    {
        get { return m_room; }
    }

    public void initialize(Room p_room)
    {
        // Spawners enqueue themselves here from their own update once they are ready.
        queuedSpawners = new Queue<Spawner>();
        m_stateController = ApplicationController.Instance.GetController<StateController>();
        m_room = p_room;
        for (int i = 0; i < waveEventBehaviours.Count; i++)
            waveEventBehaviours[i].initialize(this);
    }

    public virtual IEnumerator Load()
    {
        for (int i = 0; i < spawners.Count; i++)
        {
            // Each spawner's pool is sized to its max count, which is the most it can have alive
            // at once.
            PoolController.CreatePoolGroup(spawners[i].prefabName, spawners[i].m_maxCount);
            // Waiting for the end of the frame after each pool group spreads the creation cost
            // over several frames.
            yield return new WaitForEndOfFrame();
        }
        for (int i = 0; i < waveEventBehaviours.Count; i++)
        {
            List<EntityPrefabDependency> dependencies = waveEventBehaviours[i].GetPrefabDependencies();
            // A behaviour whose dependency list is null adds no pools.
            if (dependencies == null)
                continue;
            for (int j = 0; j < dependencies.Count; j++)
            {
                PoolController.CreatePoolGroup(dependencies[j].name, dependencies[j].count);
                yield return new WaitForEndOfFrame();
            }
        }
    }

    public void Update()
    {
        if (!m_enabled ||
            m_stateController == null ||
            (m_stateController.currentState != StateDefinition.GAME_UPDATE &&
            m_stateController.currentState != StateDefinition.TUTORIAL_GAMEPLAY))
            return;

        // Only one spawner is served per frame. For example, three spawners that become ready on
        // the same frame spawn over the next three frames.
        if (queuedSpawners != null && queuedSpawners.Count > 0)
            queuedSpawners.Dequeue().spawnEntity();
    }

    public void OnWaveStart()
    {
        m_enabled = true;
        for (int i = 0; i < waveEventBehaviours.Count; i++)
            waveEventBehaviours[i].OnWaveStart();

        // The killSpawners lists are killed after the events have started. This removes the live
        // entities of those spawners, which may belong to an earlier wave.
        for (int i = 0; i < killSpawners.Count; i++)
            killSpawners[i].kill();
    }

    public void OnWaveEnd()
    {
        // Spawners already in the queue stay there, with their waiting flag still set, until the
        // wave is enabled again.
        m_enabled = false;
        for (int i = 0; i < waveEventBehaviours.Count; i++)
            waveEventBehaviours[i].OnWaveEnd();
    }
}
