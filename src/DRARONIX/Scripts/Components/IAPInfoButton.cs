/*
 * Raises Pressed with this object's id when the attached Button is clicked. initialize must be
 * called to hook up the click listener.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class IAPInfoButton : MonoBehaviour {
	public event Action<string> Pressed = delegate { };

	private Button m_button;

	public string m_id;
	// Use this for initialization
	public void initialize () {
		m_button = gameObject.GetComponent<Button>();
		m_button.onClick.AddListener(OnPressed);
	}

	private void OnPressed () {
		Pressed(m_id);
	}
}
