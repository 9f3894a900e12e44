/*
 * Base for behaviours attached to a wave. initialize stores the wave and caches the state, game,
 * view and effects controllers, so it must run before subclasses use them. The start and end hooks
 * do nothing here and are meant to be overridden.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaveEventBehaviour : MonoBehaviour
{
    protected Wave m_wave;
    protected StateController m_stateController;
    protected GameController m_gameController;
    protected ViewController m_viewController;
    protected EffectsController m_effectsController;

    public virtual void initialize(Wave p_wave)
    {
        m_wave = p_wave;

        ApplicationController app = ApplicationController.Instance;
        m_stateController = app.GetController<StateController>();
        m_gameController = app.GetController<GameController>();
        m_viewController = app.GetController<ViewController>();
        m_effectsController = app.GetController<EffectsController>();
    }

    // so the wave can pool them while the room loads
    public virtual List<EntityPrefabDependency> GetPrefabDependencies()
    {
        // The base adds no dependencies and returns null, not an empty list.
        return null;
    }

    public virtual void OnWaveStart()
    {
    }

    public virtual void OnWaveEnd()
    {
    }
}
