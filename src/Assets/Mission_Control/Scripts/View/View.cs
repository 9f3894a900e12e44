using UnityEngine;

/// <summary>
/// Base of the views (screens, popups, HUDs). The ViewController makes a view from its prefab when it is
/// opened, calls initialize then open; update runs each frame while it is open; close takes it away.
/// </summary>
public class View : MonoBehaviour
{
    protected ApplicationController m_controller;
    protected ViewController m_viewController;
    protected StateController m_stateController;
    // tall screen (iPhone X and alike): the views make room for the notch
    protected bool m_iPhoneX;

    /// <summary>
    /// Whether the device's back button (Escape) was pressed in this frame.
    /// </summary>
    protected bool backButtonPressed
    {
        get { return UnityEngine.Input.GetKeyDown(KeyCode.Escape); }
    }

    public virtual void initialize(ApplicationController p_controller)
    {
        m_controller = p_controller;
        m_viewController = p_controller.GetController<ViewController>();
        m_stateController = p_controller.GetController<StateController>();
        m_iPhoneX = Camera.main.aspect < 0.5f;
    }

    public virtual void open()
    {
    }

    public virtual void update(float p_delta)
    {
    }

    /// <summary>
    /// Removes the view. Views that animate out call this at the end of their animation.
    /// </summary>
    public virtual void close()
    {
        Destroy(gameObject);
    }
}
