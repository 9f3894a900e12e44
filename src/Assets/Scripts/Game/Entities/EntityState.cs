/*
 * Base for one state in Entity's state machine: changeState calls exit on the old state and enter
 * on the new one, and Entity.update forwards the frame delta to the current state. The constructor
 * fetches controllers once from the application singleton.
 */
using UnityEngine;

public class EntityState
{
	protected Entity m_entity;
	protected GameController m_gameController;
	protected DataController m_dataController;
	protected StateController m_stateController;
	protected EffectsController m_effectsController;

	public EntityState(Entity p_entity)
	{
		m_entity = p_entity;
		ApplicationController app = Singleton<ApplicationController>.Instance;
		m_gameController = app.GetController<GameController>();
		m_dataController = app.GetController<DataController>();
		m_stateController = app.GetController<StateController>();
		m_effectsController = app.GetController<EffectsController>();
	}

	public virtual void enter()
	{
	}

	public virtual void update(float p_delta)
	{
	}

	public virtual void exit()
	{
	}

	public virtual void OnPause()
	{
	}

	public virtual void OnUnPause()
	{
	}
}
