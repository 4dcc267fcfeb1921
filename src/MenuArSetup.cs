/*
 * Runs the AR placement screen. Opening it starts an ARKit session that detects horizontal planes.
 * A tap hit-tests the screen point and moves the frame transform onto the hit, and a horizontal
 * swipe spins the frame about its vertical axis. The first tap also builds the player's character,
 * clothes and default gun under the frame. Planes report in through RegisterPlane and
 * DeregisterPlane so Update can warn when none are found. Closing hands the frame's position to
 * the camera manager as an offset and restarts the session without plane detection.
 */
using UnityEngine;
using UnityEngine.XR.iOS;
using System.Collections;
using System.Collections.Generic;


public class MenuArSetup : Menu {
	[SerializeField] private Camera arSetupCamera;
	[SerializeField] private GameObject planePrefab;
	[SerializeField] private Transform arFrameTransform;
	[SerializeField] private GameObject warningMessage;
	[SerializeField] private Transform bodyParent;

	private UnityARAnchorManager unityARAnchorManager;
	/// <summary>
	/// True between a completed OpenMenu and the next CloseMenu; CloseMenu tears the session down
	/// only when it is set, and OnRotate and OnRotateEnd act only while it is.
	/// </summary>
	private bool isOpen = false;

	/// <summary>
	/// Yaw in degrees for the frame; it keeps accumulating across swipes and every placement
	/// reapplies it, so a re-placed frame keeps its turn.
	/// </summary>
	private float twistAngle;

	/// <summary>
	/// Time.time at opening, used by Update to hold the no-plane warning back for three seconds.
	/// </summary>
	private float openTime;

	private static MenuArSetup _instance;

	/// <summary>
	/// Planes registered through RegisterPlane; cleared on each open.
	/// </summary>
	private List<ArPlane> planes = new List<ArPlane>();

	protected override void Awake() {
		base.Awake ();
		_instance = this;
	}

	public static MenuArSetup Instance() {
		return _instance;
	}

	public override void OpenMenu() {
		// With AR disabled this returns before base.OpenMenu, so the menu object is never
		// activated.
		if (GameController.disableAr) {
			return;
		}
		
		ArPlane.arCamera = arSetupCamera;
		// The frame stays hidden until the first tap places it, which is also when OnPosition
		// builds the character.
		arFrameTransform.gameObject.SetActive (false);
		if (MenuArena.Instance () != null) {
			MenuArena.Instance ().Hide ();
		}
		UnityARCameraManager.Instance().SetCamera (arSetupCamera);
		JoinGamePromptController.Instance().SwitchDisplayMode(JoinGamePromptController.DisplayMode.OFF);

		isOpen = true;

		// The anchor manager is created on the first open and again after each close, because
		// CloseMenu destroys and nulls it; the plane prefab is set up at the same time.
		if (unityARAnchorManager == null) {
			unityARAnchorManager = new UnityARAnchorManager ();
			UnityARUtility.InitializePlanePrefab (planePrefab);
		}

		ARKitWorldTackingSessionConfiguration config = new ARKitWorldTackingSessionConfiguration (
			UnityARAlignment.UnityARAlignmentGravity, UnityARPlaneDetection.Horizontal,
			false, false
		);
		
		// Removing old anchors and resetting tracking makes each visit detect planes from scratch,
		// which is why planes is cleared below as well.
		UnityARSessionNativeInterface.GetARSessionNativeInterface ().RunWithConfigAndOptions (config, UnityARSessionRunOption.ARSessionRunOptionRemoveExistingAnchors | UnityARSessionRunOption.ARSessionRunOptionResetTracking);

		UnityARCameraManager.Instance ().DisableTransformedMode ();

		planes.Clear ();
		openTime = Time.time;
		// Hidden here, and shown again by Update only if no plane registers within three seconds
		// of openTime.
		warningMessage.SetActive (false);

		base.OpenMenu ();
	}

	public override void CloseMenu() {
		if (!GameController.disableAr) {
			// Teardown runs only if OpenMenu got past its AR check and set isOpen.
			if (isOpen) {
				UnityARCameraManager.Instance ().SetCamera (null);

				UnityARCameraManager.Instance ().EnableTransformedMode ();
				// The placed frame's world position becomes the camera manager's offset for the
				// transformed mode that was just re-enabled.
				UnityARCameraManager.Instance ().SetOffset (arFrameTransform.position);

				unityARAnchorManager.Destroy ();
				unityARAnchorManager = null;

				// Unlike OpenMenu, this run has no plane detection and no ResetTracking option, so
				// only the anchors are dropped.
				ARKitWorldTackingSessionConfiguration config = new ARKitWorldTackingSessionConfiguration (
					UnityARAlignment.UnityARAlignmentGravity, UnityARPlaneDetection.None, false, false
				);

				UnityARSessionNativeInterface.GetARSessionNativeInterface ().RunWithConfigAndOptions (config, UnityARSessionRunOption.ARSessionRunOptionRemoveExistingAnchors);

			}
			isOpen = false;
		}

		// The menu object is closed in every case, including when AR is disabled.
		base.CloseMenu ();
	}

	/// <summary>
	/// Hit-tests one viewport point for a single result type. On a hit it moves the frame to the
	/// first result's world position with the stored yaw and returns true. An empty result list
	/// returns false.
	/// </summary>
	bool HitTestWithResultType (ARPoint point, ARHitTestResultType resultTypes)
	{
		List<ARHitTestResult> hitResults = UnityARSessionNativeInterface.GetARSessionNativeInterface ().HitTest (point, resultTypes);
		if (hitResults.Count > 0) {
			foreach (var hitResult in hitResults) {
				arFrameTransform.position = UnityARMatrixOps.GetPosition (hitResult.worldTransform);
				arFrameTransform.rotation = Quaternion.Euler(0f, twistAngle, 0f);
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Set while a swipe turns the frame, so the touch-up that ends the swipe does not also move
	/// it; OnPosition clears it afterwards.
	/// </summary>
	bool isRotating = false;

	private void OnPosition(Gesture g) {
		if (!GameController.arMode) {
			return;
		}
		if (GameController.disableAr) {
			return;
		}
		
		// A touch-up that ends a rotation skips placement entirely.
		if (!isRotating) {
			if (!arFrameTransform.gameObject.activeSelf) {
				arFrameTransform.gameObject.SetActive (true);
				RepopulateArFrame ();
			}

			// ARKit hit tests take viewport coordinates from 0 to 1, so the screen position is
			// converted with the setup camera first.
			Vector3 vp = arSetupCamera.ScreenToViewportPoint(g.position);

			ARPoint pt = new ARPoint {
				x = vp.x,
				y = vp.y
			};

			// prioritize result types
			ARHitTestResultType[] resultTypes = {
				ARHitTestResultType.ARHitTestResultTypeExistingPlaneUsingExtent, 
				ARHitTestResultType.ARHitTestResultTypeHorizontalPlane, 
				ARHitTestResultType.ARHitTestResultTypeFeaturePoint
			}; 

			// Types are tried in the listed order and the first hit ends the handler. If none
			// hits, the frame keeps its previous position.
			foreach (ARHitTestResultType resultType in resultTypes) {
				if (HitTestWithResultType (pt, resultType)) {
					return;
				}

			}
		}

		// Reached after a rotation or when no hit test succeeded.
		isRotating = false;
	}

	/// <summary>
	/// Adds the swipe's horizontal movement straight onto the yaw in degrees; for example, a
	/// 15-unit drag to the right turns the frame 15 degrees. Ignored until the frame has been
	/// placed.
	/// </summary>
	private void OnRotate(Gesture g) {
		if (isOpen && arFrameTransform.gameObject.activeSelf) {
			isRotating = true;
			twistAngle += g.deltaPosition.x;
			arFrameTransform.rotation = Quaternion.Euler(0f, twistAngle, 0f);
		}
	}

	private void OnRotateEnd(Gesture g) {
		// The angle is stored only when a swipe in the open menu ends, not on every step.
		if (isOpen) {
			GameController.arTwistAngle = twistAngle;
		}
	}

	private void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable ties the static EasyTouch events to this
		// component's enabled state.
		EasyTouch.On_TouchUp += OnPosition;
		EasyTouch.On_Swipe += OnRotate;
		EasyTouch.On_SwipeEnd += OnRotateEnd;
	}
	
	private void OnDisable()
	{
		EasyTouch.On_TouchUp -= OnPosition;
		EasyTouch.On_Swipe -= OnRotate;
		EasyTouch.On_SwipeEnd -= OnRotateEnd;
	}

	public void RegisterPlane(ArPlane plane) {
		// Ignores a plane that is already registered, so the count reflects distinct planes.
		if (!planes.Contains (plane)) {
			planes.Add (plane);
		}
	}

	public void DeregisterPlane(ArPlane plane) {
		planes.Remove (plane);
	}

	void Update() {
		// Shows the warning when no plane has registered for more than three seconds after opening
		// (opened at 10.0, shown from the first frame after 13.0) and hides it as soon as one
		// registers. The activeSelf checks avoid setting the state every frame.
		if (planes.Count == 0 && !warningMessage.activeSelf && Time.time > openTime + 3f) {
			warningMessage.SetActive (true);
		} else if (planes.Count > 0 && warningMessage.activeSelf) {
			warningMessage.SetActive (false);
		}

	}

	/// <summary>
	/// Rebuilds the character under bodyParent from the saved head and clothing selections.
	/// Existing clothing is recycled and every child destroyed first, so repeated calls do not
	/// stack bodies.
	/// </summary>
	public void RepopulateArFrame() {
		foreach (Clothing c in bodyParent.GetComponentsInChildren<Clothing>()) {
			if (c != bodyParent) {
				c.Recycle();
			}
		}


		foreach (Transform t in bodyParent) {
			if (t != bodyParent) {
				Destroy (t.gameObject);
			}
		}

		Head h = Head.Create (Head.SelectedHeadId ());

		// The body is chosen to match the head's male flag.
		Body b = Body.Create (h.male);

		b.GetComponentInChildren<Animator>().SetTrigger("Menu");

		b.transform.SetParent(bodyParent);
		// A zeroed local transform puts the body exactly on the frame at the frame's scale.
		b.transform.localScale = Vector3.one;
		b.transform.localPosition = Vector3.zero;
		b.transform.localRotation = Quaternion.identity;



		b.RigHead (h);
		b.RigAimUpPivot ();

		// Each slot whose selected id is null or empty is skipped, leaving the body without that
		// item.
		string hatid = Clothing.SelectedClothingId (Clothing.Type.HAT);

		if (!string.IsNullOrEmpty (hatid)) {
			Clothing hat = PrefabFactory.Instance().CreateClothingPrefab(hatid).GetComponent<Clothing>();
			b.RigClothing (hat, true, true);
		}

		string maskid = Clothing.SelectedClothingId (Clothing.Type.MASK);

		if (!string.IsNullOrEmpty (maskid)) {
			Clothing mask = PrefabFactory.Instance().CreateClothingPrefab(maskid).GetComponent<Clothing>();
			b.RigClothing (mask, true, true);
		}

		string shirtid = Clothing.SelectedClothingId (Clothing.Type.SHIRT);

		if (!string.IsNullOrEmpty (shirtid)) {
			Clothing shirt = PrefabFactory.Instance().CreateClothingPrefab(shirtid).GetComponent<Clothing>();
			b.RigClothing (shirt, true, true);
		}

		string pantsid = Clothing.SelectedClothingId (Clothing.Type.PANTS);

		if (!string.IsNullOrEmpty (pantsid)) {
			Clothing pants = PrefabFactory.Instance().CreateClothingPrefab(pantsid).GetComponent<Clothing>();
			b.RigClothing (pants, true, true);
		}

		string shoeid = Clothing.SelectedClothingId (Clothing.Type.SHOES);

		if (!string.IsNullOrEmpty (shoeid)) {
			Clothing shoes = PrefabFactory.Instance().CreateClothingPrefab(shoeid).GetComponent<Clothing>();
			b.RigClothing (shoes, true, true);
		}

		// The gun, the layer change and the idle trigger come at the end of the frame, in
		// WaitThenChangeLayer.
		StartCoroutine (WaitThenChangeLayer (b));

	}


	IEnumerator WaitThenChangeLayer(Body b) {
		yield return new WaitForEndOfFrame ();
		Gun pistol = Gun.CreateFromDescriptor (Gun.DefaultDescriptor ());
		b.RigGun (pistol);

		// The layer is set after the gun is rigged, so the gun's objects move to the AR layer too.
		Util.SetLayerRecursively (b.gameObject, LayerMask.NameToLayer ("AR"));
		// Replaces the Menu trigger set when the body was built.
		bodyParent.GetComponentInChildren<Animator> ().SetTrigger ("idle");
	}
}
