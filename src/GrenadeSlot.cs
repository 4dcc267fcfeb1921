using UnityEngine;

/// <summary>
/// The HUD's grenade button, shown while the player carries any, and a marker while the player
/// stands on a grenade.
/// </summary>
public class GrenadeSlot : MonoBehaviour {
	[SerializeField] private GameObject throwButton;
	[SerializeField] private GameObject compareMarker;

	public void Populate(int count) {
		throwButton.SetActive(count > 0);
	}

	public void SetComparison(GrenadePickup pickup) {
		compareMarker.SetActive(pickup != null);
	}
}
