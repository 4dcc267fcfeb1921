/*
 * At start, disables every collider on this object and its children, so the roof takes part in no
 * collisions, triggers or raycasts.
 */
using UnityEngine;

public class RoofSelect : MonoBehaviour {

	// Use this for initialization
	void Start () {
	    Collider[] colliders = GetComponentsInChildren<Collider>();
	    foreach (Collider col in colliders)
	    {
	        col.enabled = false;
	    }
	}

}
