/*
 * Renders a one-off snapshot of a kill through this object's camera into its target texture,
 * preferring a good capture over an ordinary one. The parent acts as a pivot at the target, and
 * the camera sits behind it at the shooter's position.
 */
using UnityEngine;

public class KillCaptureCamera : MonoBehaviour 
{
	new Camera camera;

	static KillCaptureCamera kcc;


	void Awake()
	{
		kcc = this;

		camera = GetComponent<Camera>();
	}

	public static void Capture(Vector3 position, Vector3 target, bool good)
	{
		// An ordinary capture is skipped once a good one exists, while a good capture always
		// overwrites.
		if(kcc == null || !good && CaptureManager.HasGoodCapture())
			return;

		if(kcc.camera != null) 
		{
			kcc.transform.parent.position = target;
			// position the rotator
			kcc.transform.parent.forward = (target - position).normalized;
			// position the camera
			kcc.transform.localPosition = new Vector3(0.0f, 0.0f, -(target - position).magnitude);

			// align the camera with obstacles
			int turns = 0;
			// While layer 10 blocks the view, the pivot turns 30 degrees about world up, at most
			// 12 times, which is one full circle.
			while(Physics.Raycast(kcc.transform.position - kcc.transform.forward * 5.0f,
				kcc.transform.forward,
				Mathf.Abs(kcc.transform.localPosition.z) + 5.0f, 1 << 10) && turns < 12) 
			{
				kcc.transform.parent.Rotate(new Vector3(0.0f, 30.0f, 0.0f), Space.World);
				++turns;
			}

			kcc.camera.Render();

			if(good) 
			{
				CaptureManager.CapturedGood();
			}
			else
			{
				CaptureManager.Captured();
			}

		}
	}

	public static void SaveCapture() 
	{
		if(kcc != null) 
		{
			CaptureManager.SaveCapture(kcc.camera.targetTexture);
		}
	}
}
