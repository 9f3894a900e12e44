/*
 * Base for UI screens that ViewController creates. initialize caches the controllers before open
 * is called, update is called every frame while the view is open, and close destroys the view's
 * GameObject.
 */
using UnityEngine;

public class View : MonoBehaviour
{
    protected ApplicationController m_controller;
    protected ViewController m_viewController;
    protected StateController m_stateController;
    protected bool m_iPhoneX;

    protected bool backButtonPressed
    {
        // True only in the frame Escape goes down, not while it is held.
        get { return UnityEngine.Input.GetKeyDown(KeyCode.Escape); }
    }

    public virtual void initialize(ApplicationController p_controller)
    {
        m_controller = p_controller;
        m_viewController = p_controller.GetController<ViewController>();
        m_stateController = p_controller.GetController<StateController>();
        // True when width/height is below 0.5, i.e. screens more than twice as tall as wide;
        // 1125×2436 gives about 0.46.
        m_iPhoneX = Camera.main.aspect < 0.5f;
    }

    public virtual void open()
    {
    }

    public virtual void update(float p_delta)
    {
    }

    public virtual void close()
    {
        Destroy(gameObject);
    }
}
