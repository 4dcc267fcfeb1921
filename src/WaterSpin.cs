/*
 * Turns its object about its own up axis at speed degrees per second, 50 by default.
 */
using UnityEngine;

public class WaterSpin : MonoBehaviour
{
	[SerializeField]
	protected float speed = 50f;

	private void Update()
	{
		base.transform.Rotate(Vector3.up * (speed * Time.deltaTime));
	}
}
