/*
 * Plays a sound each time the Button on the same GameObject is clicked. The click listener is
 * added in OnEnable and removed in OnDisable, so it is registered once per enable. The button and
 * effects-controller references are looked up lazily on first access and then cached.
 */
using UnityEngine;

/// <summary>
/// RequireComponent ensures GetComponent in the button property finds a Button.
/// </summary>
[RequireComponent(typeof(UnityEngine.UI.Button))]
public class UIButtonEvents : MonoBehaviour
{
    private UnityEngine.UI.Button m_buttonRef;
    private EffectsController m_effectsRef;

    /// <summary>
    /// This is the AudioController key played on each click. It can be changed per instance in the
    /// Inspector.
    /// </summary>
    public string buttonSoundKey = "UI ButtonPress";

    public UnityEngine.UI.Button button
    {
        get
        {
            if (m_buttonRef == null)
            {
                m_buttonRef = GetComponent<UnityEngine.UI.Button>();
            }

            return m_buttonRef;
        }
    }

    public EffectsController effects
    {
        get
        {
            // The controller is fetched from the ApplicationController singleton on first access
            // and cached.
            if (m_effectsRef == null)
            {
                ApplicationController appController = Singleton<ApplicationController>.Instance;
                m_effectsRef = appController.GetController<EffectsController>();
            }

            return m_effectsRef;
        }
    }

    public void OnEnable()
    {
        button.onClick.AddListener(OnButtonDown);
    }

    public void OnDisable()
    {
        // Removing the listener here pairs with OnEnable, so repeated enable and disable cycles
        // never stack duplicate sound plays.
        button.onClick.RemoveListener(OnButtonDown);
    }

    private void OnButtonDown()
    {
        AudioController.Play(buttonSoundKey);
    }
}
