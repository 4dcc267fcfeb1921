// Stand-in for the AR device plug-in: this machine has no camera to track, so the session finds no
// planes and a hit test hits nothing; each part records what it was given.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR.iOS;

public enum UnityARAlignment { UnityARAlignmentGravity }
public enum UnityARPlaneDetection { None, Horizontal }
[Flags] public enum UnityARSessionRunOption { ARSessionRunOptionResetTracking = 1, ARSessionRunOptionRemoveExistingAnchors = 2 }
public enum ARHitTestResultType { ARHitTestResultTypeFeaturePoint, ARHitTestResultTypeHorizontalPlane, ARHitTestResultTypeExistingPlaneUsingExtent }

public struct ARPoint { public double x, y; }
public struct ARHitTestResult { public Matrix4x4 worldTransform; }

public class ARKitWorldTackingSessionConfiguration {
	public UnityARAlignment alignment;
	public UnityARPlaneDetection planeDetection;
	public bool getPointCloudData, enableLightEstimation;

	public ARKitWorldTackingSessionConfiguration(UnityARAlignment alignment, UnityARPlaneDetection planeDetection, bool getPointCloudData, bool enableLightEstimation) {
		this.alignment = alignment;
		this.planeDetection = planeDetection;
		this.getPointCloudData = getPointCloudData;
		this.enableLightEstimation = enableLightEstimation;
	}
}

public class UnityARSessionNativeInterface {
	static UnityARSessionNativeInterface session;
	public ARKitWorldTackingSessionConfiguration config;
	public UnityARSessionRunOption runOptions;

	public static UnityARSessionNativeInterface GetARSessionNativeInterface() => session ??= new UnityARSessionNativeInterface();

	/// <summary>
	/// Only stores the configuration and options; the plug-in's version starts the native ARKit
	/// session with them.
	/// </summary>
	public void RunWithConfigAndOptions(ARKitWorldTackingSessionConfiguration config, UnityARSessionRunOption runOptions) {
		this.config = config;
		this.runOptions = runOptions;
	}

	public List<ARHitTestResult> HitTest(ARPoint point, ARHitTestResultType types) => new List<ARHitTestResult>();
}

public class UnityARCameraManager {
	static UnityARCameraManager instance;
	public Camera camera;
	public bool transformedMode;
	public Vector3 offset;

	public static UnityARCameraManager Instance() => instance ??= new UnityARCameraManager();
	public void SetCamera(Camera camera) { this.camera = camera; }
	public void EnableTransformedMode() { transformedMode = true; }
	public void DisableTransformedMode() { transformedMode = false; }
	public void SetOffset(Vector3 offset) { this.offset = offset; }
}

// Keeps the planes of the session's anchors; none arrive here.
public class UnityARAnchorManager {
	public bool destroyed;
	public void Destroy() { destroyed = true; }
}

public static class UnityARUtility {
	public static GameObject planePrefab;
	public static void InitializePlanePrefab(GameObject prefab) { planePrefab = prefab; }
}

public static class UnityARMatrixOps {
	/// <summary>
	/// Returns column 3 unchanged; the plug-in's version also negates z to turn ARKit's
	/// right-handed position into Unity's left-handed space.
	/// </summary>
	public static Vector3 GetPosition(Matrix4x4 matrix) => matrix.GetColumn(3);
}
