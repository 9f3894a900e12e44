/*
 * Passes a ScrollRect's normalized position to every UIParallaxLayer under this object on every
 * frame. Awake collects the layers once and gives each a reference back to this group.
 * setParallaxPage changes the page through the linked TabView.
 */
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using DG.Tweening;

public class UIParallaxGroup : MonoBehaviour
{
    [SerializeField]
    private ScrollRect m_scrollRect;
    [SerializeField]
    private TabView m_tabView;
    [SerializeField]
    private bool m_autoMove;
    [SerializeField]
    private float m_autoMoveSpeed;

	public float speedModifier = 0.0f;

    private float m_time;
    private UIParallaxLayer[] m_layers;
    private bool m_scrolling;

    public ScrollRect scrollRect { get { return m_scrollRect; } }
    public TabView tabView { get { return m_tabView; } }

    public void setParallaxPage(int p_page, bool p_animate = false)
    {
		// The tabs are initialized before SetPage so the page change has tabs to act on.
		m_tabView.InitializeTabs();
		m_tabView.SetPage(p_page, p_animate);
	}

    private void Awake()
    {
        // GetComponentsInChildren also includes this GameObject but skips inactive children.
        // Layers added after Awake are never driven.
        m_layers = GetComponentsInChildren<UIParallaxLayer>();

        for(int i = 0; i < m_layers.Length; ++i)
        {
            m_layers[i].init(this);
        }
    }

    private void Update()
    {
        for(int i = 0; i < m_layers.Length; ++i)
        {
            // Every layer gets the same normalized position each frame, so each layer works out
            // its own offset from the shared scroll value.
            m_layers[i].setNormalizedPosition(m_scrollRect.normalizedPosition);
        }
    }
}
