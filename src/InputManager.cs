/*
 * Turns EasyTouch touches into two virtual thumbsticks: a touch that starts on the left half of
 * the screen drives movement, and one on the right half drives aiming. Releasing the right stick
 * after a drag stores a one-shot fire vector. Each stick records the finger that owns it, plus its
 * start and current points in normalized screen coordinates. These points live in static fields,
 * so other code reads them through the static accessors. Touch events also move the on-screen
 * stick images through the canvas camera, and Reset or a release puts those images back at their
 * rest positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputManager : MonoBehaviour
{
	static InputManager instance = null;
	/// <summary>
	/// Finger index that owns each stick, or -1 when the stick is free; move and release events
	/// from any other finger leave the stick alone.
	/// </summary>
	int moveIndex = -1;
	int attackIndex = -1;

	[SerializeField]
	Image leftThumbImage;
	[SerializeField]
	Image leftOrigin;
	[SerializeField]
	Image rightThumbImage;
	[SerializeField]
	Image rightOrigin;

	/// <summary>
	/// Points run from 0 to 1 on each axis of the screen; the accessors report the current point
	/// minus the start point.
	/// </summary>
	static Vector2 moveStart;
	static Vector2 curMove;
	static Vector2 attackStart;
	static Vector2 curAttack;

	[SerializeField]
	Canvas uiCanvas;

	/// <summary>
	/// Drag vector of the last right-stick release; it is kept until Fire consumes it.
	/// </summary>
	public static Vector2 fireInput;

	/// <summary>
	/// Freeze affects MoveInput2 and AttackInput2 only; MoveInput, AttackInput and Fire ignore it.
	/// </summary>
	static bool freeze;

	public static InputManager Instance()
	{
		return instance;
	}

	void OnEnable()
	{
		EasyTouch.On_TouchStart += OnTouchStart;
		EasyTouch.On_Swipe += OnTouchMove;
		EasyTouch.On_TouchUp += OnTouchEnd;
	}

	void OnDisable()
	{
		EasyTouch.On_TouchStart -= OnTouchStart;
		EasyTouch.On_Swipe -= OnTouchMove;
		EasyTouch.On_TouchUp -= OnTouchEnd;

		// Clearing everything on disable stops a stick from staying deflected when its release
		// event arrives while the handlers are unsubscribed.
		fireInput = curAttack = attackStart = moveStart 
				= curMove = Vector2.zero;
		moveIndex = attackIndex = -1;
	}

	void OnDestroy()
	{
		EasyTouch.On_TouchStart -= OnTouchStart;
		EasyTouch.On_Swipe -= OnTouchMove;
		EasyTouch.On_TouchUp -= OnTouchEnd;
	}

	// Use this for initialization
	void Awake () 
	{
		// Instance() returns null until this Awake has run.
		instance = this;
	}

	void Start()
	{
		Reset();
	}

	public void Reset()
	{
		fireInput = curAttack = attackStart = moveStart = curMove = Vector2.zero;

		// Rest layout: each thumb image sits beside its origin marker and is half transparent
		// until a finger claims the stick.
		leftThumbImage.transform.position = new Vector3(225.0f, -130.0f, 0.0f);
		leftOrigin.transform.position = new Vector3(160.0f, -130.0f, 0.0f);
		leftThumbImage.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);

		rightThumbImage.transform.position = new Vector3(-225.0f, -130.0f, 0.0f);
		rightOrigin.transform.position = new Vector3(-160.0f, -130.0f, 0.0f);
		rightThumbImage.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);

		moveIndex = attackIndex = -1;
	}
	
	void OnTouchStart(Gesture g)
	{
		Vector2 normPos = g.NormalizedPosition();

		// A touch claims a stick only when that side is free, so a second finger on an already
		// held side is ignored.
		if(normPos.x < 0.5f && moveIndex == -1)
		{
			moveStart = curMove = normPos;

			moveIndex = g.fingerIndex;

			leftThumbImage.color = Color.white;

			// The normalized point is scaled by the canvas pixel size and projected through the
			// canvas camera, keeping the image's current z.
			leftOrigin.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint( new Vector3(moveStart.x * uiCanvas.pixelRect.width, moveStart.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z) );
			leftThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint( new Vector3(curMove.x * uiCanvas.pixelRect.width, curMove.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z) );
		}
		else if(normPos.x >= 0.5f && attackIndex == -1)
		{
			attackStart = curAttack = normPos;

			attackIndex = g.fingerIndex;

			rightThumbImage.color = Color.white;

			rightOrigin.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint( new Vector3(attackStart.x * uiCanvas.pixelRect.width, attackStart.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z) );
			rightThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint( new Vector3(curAttack.x * uiCanvas.pixelRect.width, curAttack.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z) );
		}
	}
	
	void OnTouchMove(Gesture g)
	{
		// Clamp radius in normalized units; the stick can never report an offset longer than this.
		float maxLength = 0.088f;

		Vector2 normPos = g.NormalizedPosition();

		if(g.fingerIndex == moveIndex)
		{
			curMove = normPos;

			float dist = Vector2.Distance(moveStart, curMove);

			if(dist > maxLength)
			{
				Vector2 vec = curMove - moveStart;
				// Example: start (0.2, 0.3) and finger at (0.4, 0.3) give dist 0.2, so vec (0.2,
				// 0) is scaled by 0.44 to (0.088, 0), and curMove becomes (0.288, 0.3).
				vec *= (maxLength / dist);
				curMove = moveStart + vec;
			}

			leftThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint( new Vector3(curMove.x * uiCanvas.pixelRect.width, curMove.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z) );
		}
		else if(g.fingerIndex == attackIndex)
		{
			curAttack = normPos;

			float dist = Vector2.Distance(attackStart, curAttack);

			if(dist > maxLength)
			{
				Vector2 vec = curAttack - attackStart;
				vec *= (maxLength / dist);
				curAttack = attackStart + vec;
			}

			rightThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint( new Vector3(curAttack.x * uiCanvas.pixelRect.width, curAttack.y * uiCanvas.pixelRect.height, leftThumbImage.transform.position.z) );
		}
		
	}
	
	public void OnTouchEnd(Gesture g)
	{
		Vector2 normPos = g.NormalizedPosition();

		if(g.fingerIndex == moveIndex)
		{
			moveIndex = -1;

			moveStart = curMove = Vector2.zero;

			leftThumbImage.transform.position = new Vector3(225.0f, -130.0f, 0.0f);
			leftOrigin.transform.position = new Vector3(160.0f, -130.0f, 0.0f);
			leftThumbImage.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		}
		else if(g.fingerIndex == attackIndex)
		{
			attackIndex = -1;

			// drag fire
			if(attackStart != curAttack)
			{
				fireInput = curAttack - attackStart;
			}


			attackStart = curAttack = Vector2.zero;

			rightThumbImage.transform.position = new Vector3(-225.0f, -130.0f, 0.0f);
			rightOrigin.transform.position = new Vector3(-160.0f, -130.0f, 0.0f);
			rightThumbImage.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
		}
	}

	/// <summary>
	/// Raw move offset, not normalized, so its length runs from 0 up to the clamp radius and can
	/// serve as analogue strength.
	/// </summary>
	public static Vector2 MoveInput()
	{
		return (curMove - moveStart);
	}

	public static Vector2 AttackInput()
	{
		// Only the aim direction matters here; when the stick is idle the difference is zero and
		// normalized returns zero.
		return (curAttack - attackStart).normalized;
	}

	public static Vector2 Fire()
	{
		// The pending vector is returned once and then cleared, so each drag release gives exactly
		// one shot to whichever caller asks first.
		if(fireInput != Vector2.zero)
		{
			Vector2 input = fireInput;
			fireInput = Vector2.zero;
			return input;
		}


		return Vector2.zero;
	}

	public static Vector2 MoveInput2()
	{
		if(freeze)
			return Vector2.zero;

		return (curMove - moveStart);
	}
	
	public static Vector2 AttackInput2()
	{
		if(freeze)
			return Vector2.zero;

		return (curAttack - attackStart).normalized;
	}

	public static void Freeze()
	{
		freeze = true;
	}

	public static void Unfreeze()
	{
		freeze = false;
	}
}
