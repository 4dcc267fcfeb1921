using UnityEngine;

public class KeepRotating : MonoBehaviour 
{
	[SerializeField]
	bool locally;
	public float degreesPerSecond = 15.0f;
	
	// Update is called once per frame
	void Update () 
	{
		// Spins about the up axis; locally picks the object's own up instead of world up.
		transform.Rotate(Vector3.up, degreesPerSecond * Time.deltaTime, locally ? Space.Self: Space.World);
	}
}
