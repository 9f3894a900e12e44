/*
 * Base for the controllers that ApplicationController creates. Initialize caches the application,
 * view and state controllers, so these fields stay null until it runs, and overrides should call
 * the base first.
 */
using UnityEngine;

public class Controller : MonoBehaviour
{
    protected ApplicationController m_controller;
    protected ViewController m_viewController;
    protected StateController m_stateController;

    public virtual void OnApplicationAwake()
    {
    }

    public virtual void Initialize()
    {
        m_controller = Singleton<ApplicationController>.Instance;
        m_viewController = m_controller.GetController<ViewController>();
        m_stateController = m_controller.GetController<StateController>();
    }

    public virtual void OnApplicationStart()
    {
    }
}
