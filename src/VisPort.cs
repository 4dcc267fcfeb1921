/*
 * Scales, turns and slides a shape so that it faces an observer, which becomes the local networked
 * player once one exists. Start records the shape's full scale, a narrower scale, its rest
 * rotation and facing, and one point on each side of it. Each Update eases the shape toward a size
 * that grows as the observer stands more directly in front and closer. It also turns and slides
 * the shape toward the side the observer looks from. When the observer is far away or behind, the
 * shape shrinks to zero.
 */
using UnityEngine;
using System;

public class VisPort : MonoBehaviour
{
	[SerializeField]
	private Transform observer;

	[SerializeField]
	private Transform visShape;

	[SerializeField]
	private bool large = true;

	private Vector3 noSize;

	private Vector3 fullSize;

	private Vector3 straight;

	private Quaternion straightRot;

	private float sizeParam;

	private float angle;

	private Vector3 leftPosition;

	private Vector3 rightPosition;

	private const float largeShift = 1.2f;

	private const float smallShift = 1f;

	private float leftAngle;

	private float rightAngle;

	private Quaternion angleTarget;

	private Vector3 scaleTarget;

	private bool prevHidden;

	private bool hidden;

	private float sqrDist;

	private float tmpAngle;

	private const float minDist = 0f;

	private const float maxDist = 5f;

	/// <summary>
	/// Squared cutoff, so observers more than 12 units away on the XZ plane hide the shape.
	/// </summary>
	private const float maxSqrDist = 144f;

	private float nextScreenCheck;

	private bool offScreen;

	private float screenCheckCadence;

	private int prevLeftIndex = -1;

	private int prevRightIndex = -1;

	private void Start()
	{
		fullSize = visShape.transform.localScale;
		// The narrowest scale keeps full height but only 30% width and 40% depth.
		noSize = new Vector3(fullSize.x * 0.3f, fullSize.y, fullSize.z * 0.4f);
		straightRot = visShape.transform.localRotation;
		straight = visShape.forward;
		sizeParam = 0f;
		if (large)
		{
			leftPosition = visShape.transform.position - visShape.transform.right * largeShift;
			rightPosition = visShape.transform.position + visShape.transform.right * largeShift;
		}
		else
		{
			leftPosition = visShape.transform.position - visShape.transform.right * smallShift;
			rightPosition = visShape.transform.position + visShape.transform.right * smallShift;
		}
		// Each instance gets its own interval between 0.5 and 0.6 seconds, which spreads re-checks
		// across frames.
		screenCheckCadence = UnityEngine.Random.Range(0.5f, 0.6f);
	}

	private void Update()
	{
		if (observer == null && NetworkedPlayer.myPlayer != null)
		{
			observer = NetworkedPlayer.myPlayer.transform;
		}
		if (observer == null)
		{
			return;
		}
		// While far away, the distance check runs only every screenCheckCadence seconds. In
		// between, the scale is forced to zero and the method returns.
		if (hidden && offScreen)
		{
			if (Time.time < nextScreenCheck)
			{
				if (visShape.localScale != Vector3.zero)
				{
					visShape.localScale = Vector3.zero;
				}
				return;
			}
			nextScreenCheck = Time.time + screenCheckCadence;
		}
		prevHidden = hidden;
		hidden = false;
		sqrDist = Vector2.SqrMagnitude(new Vector2(observer.position.x - visShape.transform.position.x, observer.position.z - visShape.transform.position.z));
		if (sqrDist > maxSqrDist)
		{
			hidden = true;
			offScreen = true;
			nextScreenCheck = Time.time + screenCheckCadence;
		}
		else
		{
			offScreen = false;
			sizeParam = Vector3.Dot(new Vector3(visShape.transform.position.x - observer.transform.position.x, 0f, visShape.transform.position.z - observer.transform.position.z).normalized, straight);
			if (sizeParam < 0f)
			{
				sizeParam = 0f;
				hidden = true;
			}
			else
			{
				// The facing factor drops with distance: at 6 units it is halved, so a dot of 0.8
				// gives 0.4. At 10 units it reaches 0, and beyond that it is negative, which
				// Vector3.Lerp clamps to noSize.
				sizeParam *= 1f - Mathf.Sqrt(sqrDist) / 10f;
			}
		}
		if (!hidden)
		{
			// The angle is negated, so 90 maps to leftPosition, -90 to rightPosition and 0 to the
			// midpoint, with values outside that range clamped.
			tmpAngle = 0f - Util.AngleSigned(new Vector3(visShape.transform.position.x - observer.transform.position.x, 0f, visShape.transform.position.z - observer.transform.position.z), straight, Vector3.up);
			angleTarget = Quaternion.Euler(0f, tmpAngle, 0f) * straightRot;
			scaleTarget = Vector3.Lerp(noSize, fullSize, sizeParam);
			visShape.localScale = Vector3.Lerp(visShape.localScale, scaleTarget, 5f * Time.deltaTime);
			// On the first visible frame after being hidden, the rotation snaps instead of easing,
			// so the shape does not swing in from a stale angle.
			if (prevHidden)
			{
				visShape.localRotation = angleTarget;
				visShape.position = Vector3.Lerp(visShape.position, Vector3.Lerp(leftPosition, rightPosition, Mathf.InverseLerp(90f, -90f, tmpAngle)), 5f * Time.deltaTime);
				return;
			}
			visShape.localRotation = Quaternion.Slerp(visShape.localRotation, angleTarget, 5f * Time.deltaTime);
			visShape.position = Vector3.Lerp(visShape.position, Vector3.Lerp(leftPosition, rightPosition, Mathf.InverseLerp(90f, -90f, tmpAngle)), 5f * Time.deltaTime);
		}
		else if (visShape.localScale != Vector3.zero)
		{
			// Hidden shapes shrink at twice the rate that visible ones grow.
			visShape.localScale = Vector3.Lerp(visShape.localScale, Vector3.zero, 10f * Time.deltaTime);
		}
	}

	public void Clear()
	{
	}

	public void Precompute()
	{
		Clear();
	}
}
