/*
 * Deactivates itself when a collider belonging to a networked player enters its trigger.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
	private void OnTriggerEnter(Collider c)
	{
		if (c.gameObject.GetComponentInParent<NetworkedPlayer>() != null)
		{
			base.gameObject.SetActive(false);
		}
	}
}
