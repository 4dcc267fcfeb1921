using UnityEngine;

/// <summary>
/// The level's camera, a child of its rig; the rig follows the local player.
/// </summary>
public class GameCamera : MonoBehaviour {
	private static Camera instance;

	public static Camera Instance() {
		return instance;
	}

	void Awake() {
		instance = GetComponent<Camera>();
	}

	void LateUpdate() {
		if (NetworkedPlayer.myPlayer != null) {
			transform.parent.position = NetworkedPlayer.myPlayer.transform.position;
		}
	}

	public void TearDown() {
		Destroy(transform.parent.gameObject);
	}
}
