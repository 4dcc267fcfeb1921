using UnityEngine;
using System.Collections.Generic;

public class LineRendererTest : MonoBehaviour 
{
	[SerializeField]
	LineRenderer lineRenderer;

	// Use this for initialization
	void Start () 
	{
		List<Vector3> positions = new List<Vector3>();

		// 37 points, the last equal to the first, draw a closed unit circle in 10 degree steps.
		for(int i = 0; i <= 36; ++i)
		{
			positions.Add(Quaternion.Euler(0.0f, 0.0f, ((float)i / 36.0f) * 360.0f) * Vector3.left);
		}

		lineRenderer.positionCount = 37;
		lineRenderer.SetPositions(positions.ToArray());
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
