using UnityEngine;

/// <summary>
/// The HUD's health pack button, shown while the player carries any, and a marker while the player
/// stands on a pack.
/// </summary>
public class HealthSlot : MonoBehaviour {
	[SerializeField] private GameObject useButton;
	[SerializeField] private GameObject compareMarker;

	public void Populate(int count) {
		useButton.SetActive(count > 0);
	}

	public void SetComparison(HealthPickup pickup) {
		compareMarker.SetActive(pickup != null);
	}
}
