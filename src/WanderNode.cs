/*
 * When the node is selected in the editor, draws an orange sphere of radius 2 five units above it.
 */
using UnityEngine;

public class WanderNode : MonoBehaviour
{
	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.Lerp(Color.red, Color.yellow, 0.5f);
		Gizmos.DrawSphere(base.transform.position + base.transform.up * 5f, 2f);
	}
}
