/*
 * Switches the network manager to offline mode, without stealth, whenever this object is enabled.
 */
using UnityEngine;

public class OfflineMode : MonoBehaviour {
	void OnEnable() {
		NetworkManagerTorrinex.Instance().EnterOfflineMode (false);
	}
}
