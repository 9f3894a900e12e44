/*
 * Implements a two-button on/off switch in which exactly one of the two buttons is shown at a
 * time. The visible button stands for the current value, and clicking it switches to the other
 * value. Every change plays a click sound and raises OnValueChanged with the new value.
 */
using UnityEngine;
using System;

public class ToggleButton : MonoBehaviour {
    /// <summary>
    /// The empty delegate means raising the event needs no null check when no one has subscribed.
    /// </summary>
    public event Action<bool> OnValueChanged = delegate {};

    public bool isOn;
    public UnityEngine.UI.Button onButton;
    public UnityEngine.UI.Button offButton;

    /// <summary>
    /// The listeners are crossed on purpose: the on button is visible while the value is on, so
    /// clicking it turns the value off, and the reverse holds for the off button.
    /// </summary>
    public void Awake() {
        onButton.onClick.AddListener(this.TurnOff);
        offButton.onClick.AddListener(this.TurnOn);
    }

    public void SetValue(bool _isOn) {
        // This goes through TurnOn or TurnOff, so setting the same value again still plays the
        // sound and raises OnValueChanged.
        if (_isOn) TurnOn(); else TurnOff();
    }

    public void TurnOn() {
        AudioController.Play("click");
        isOn = true;
        TomUtils.SetActive(onButton, true);
        TomUtils.SetActive(offButton, false);
        OnValueChanged(isOn);
    }

    public void TurnOff() {
        AudioController.Play("click");
        isOn = false;
        TomUtils.SetActive(onButton, false);
        TomUtils.SetActive(offButton, true);
        OnValueChanged(isOn);
    }

    void OnDestroy() {
        onButton.onClick.RemoveListener(this.TurnOn);
        offButton.onClick.RemoveListener(this.TurnOff);
    }
}
