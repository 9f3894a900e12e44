/*
 * At Start, turns on the device gyroscope if the system reports one and remembers whether it did.
 * Update only branches on that flag.
 */
using UnityEngine;

public class GyroRectTransform : MonoBehaviour {
	public float strength;

	private Gyroscope m_gyroscope;
	private bool m_gyroSupported;

	void Start() {
		m_gyroSupported = enableGyroscope();
	}
	
	void Update() {
		if (m_gyroSupported) {

		}
		else if (Application.isEditor){

		}
	}

	bool enableGyroscope() {
		if (SystemInfo.supportsGyroscope) {
			m_gyroscope = Input.gyro;
			m_gyroscope.enabled = true;
			return true;
		}
		return false;
	}
}
