/*
 * Leaves offline mode and reconnects whenever this object is enabled.
 */
using UnityEngine;

public class OnlineMode : MonoBehaviour {
	void OnEnable() {
		NetworkManagerTorrinex.Instance().ExitOfflineMode ();
	}
}
