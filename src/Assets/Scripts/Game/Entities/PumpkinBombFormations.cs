/*
 * Holds two lists of formation transforms and returns a random one from either list; the chosen
 * list must not be empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class PumpkinBombFormations : MonoBehaviour {

	public List<Transform> m_bottomRightFormations;
	public List<Transform> m_bottomLeftFormations;

	public Transform getRandomRight () {
		return m_bottomRightFormations[UnityEngine.Random.Range(0, m_bottomRightFormations.Count)];
	}

	public Transform getRandomLeft () {
		return m_bottomLeftFormations[UnityEngine.Random.Range(0, m_bottomLeftFormations.Count)];
	}
}
