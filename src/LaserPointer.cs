/*
 * Draws a laser line along the negative up axis of the line renderer's transform. The line ends at
 * the first hit within 20 units, or at 20 units when nothing is hit. The laser hides itself when
 * that axis tilts more than 15 degrees from horizontal.
 */
using UnityEngine;

public class LaserPointer : MonoBehaviour 
{
	[SerializeField]
	LineRenderer lineRenderer;
	[SerializeField]
	LayerMask castMask;
	[SerializeField]
	Transform lengthMeasure;

	bool isHidden;

	float hideAngle;

	RaycastHit laserHit;

	public void Hide()
	{
		isHidden = true;
		lineRenderer.enabled = false;
	}

	public void Show()
	{
		isHidden = false;
		lineRenderer.enabled = true;
	}

	// Update is called once per frame
	void Update () 
	{
		if(isHidden)
			return;

		// Angle between the beam direction and its horizontal projection, which is the beam's tilt
		// away from level.
		hideAngle = Vector3.Angle(new Vector3(-lineRenderer.transform.up.x, 0.0f, -lineRenderer.transform.up.z), -lineRenderer.transform.up);
		if(hideAngle > 15.0f && lineRenderer.enabled == true)
		{
			lineRenderer.enabled = false;
		}
		else if(hideAngle <= 15.0f && lineRenderer.enabled == false)
		{
			lineRenderer.enabled = true;
		}

		if(lineRenderer.enabled == true)
		{
			// The ray starts half a unit behind the origin, so a surface touching the origin is
			// still hit.
			if (Physics.Raycast(lineRenderer.transform.position + lineRenderer.transform.up * 0.5f, -lineRenderer.transform.up, out laserHit, 20.0f, castMask))
			{
				lineRenderer.SetPositions(new Vector3[]{lineRenderer.transform.position, laserHit.point});
			}
			else
			{
				lineRenderer.SetPositions(new Vector3[]{lineRenderer.transform.position, lineRenderer.transform.position - lineRenderer.transform.up * 20.0f});
			}
		}
	}
}
