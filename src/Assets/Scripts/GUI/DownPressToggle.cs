/*
 * A toggle that flips on pointer down rather than on click. It swaps the on and off graphics and
 * passes the new value to the registered listeners.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DownPressToggle : Selectable, IPointerDownHandler
{
    public GameObject m_onGraphic;
    public GameObject m_offGraphic;

    private bool m_isOn;
    /// <summary>
    /// Starts with an empty delegate, so invoking it never hits null even with no listeners added.
    /// </summary>
    private event Action<bool> m_onClick = delegate { };

    public bool isOn
    {
        get { return m_isOn; }
    }

    /// <summary>
    /// Changes the state and graphics without notifying listeners; only a tap calls them.
    /// </summary>
    public void setIsOn(bool p_isOn)
    {
        m_isOn = p_isOn;
        m_onGraphic.SetActive(m_isOn);
        m_offGraphic.SetActive(!m_isOn);
    }

    public void addOnClickAction(Action<bool> p_action)
    {
        m_onClick += p_action;
    }

    public void removeOnClickAction(Action<bool> p_action)
    {
        m_onClick -= p_action;
    }

    public void OnPointerDown(PointerEventData p_eventData)
    {
        // When Tappable returns false, the tap plays no sound and changes nothing.
        if (!Tappable())
        {
            return;
        }
        AudioController.Play("click");
        setIsOn(!m_isOn);
        m_onClick(m_isOn);
    }
}
