using UnityEngine;

/// <summary>
/// Sits on the AR plane prefab: each detected plane counts for MenuArSetup while it is enabled.
/// </summary>
public class ArPlane : MonoBehaviour {
	public static Camera arCamera;

	void OnEnable() {
		if (MenuArSetup.Instance() != null) {
			MenuArSetup.Instance().RegisterPlane(this);
		}
	}

	void OnDisable() {
		if (MenuArSetup.Instance() != null) {
			MenuArSetup.Instance().DeregisterPlane(this);
		}
	}
}
