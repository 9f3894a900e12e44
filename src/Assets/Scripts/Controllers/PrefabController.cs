/*
 * Looks up prefabs by name from a dictionary that must be filled before any lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabController: Controller {

	public Dictionary<string, GameObject> prefabs;

	public PrefabController(){
	}

	public override void OnApplicationStart(){

	}

	/// <summary>
	/// Returns null for an unknown name instead of throwing.
	/// </summary>
	public GameObject getPrefab(string p_prefab){
		if (prefabs.ContainsKey (p_prefab)) {
			return prefabs [p_prefab];
		}
		return null;
	}
}
