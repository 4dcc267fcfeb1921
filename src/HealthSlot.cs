using UnityEngine;

/// <summary>
/// The HUD's health pack button, shown while the player carries any, and a marker while the player
/// stands on a pack. A press takes the pack stood on, else uses one.
/// </summary>
public class HealthSlot : MonoBehaviour {
	[SerializeField] private GameObject useButton;
	[SerializeField] private GameObject compareMarker;

	public void Populate(int count) {
		useButton.SetActive(count > 0);
	}

	private HealthPickup comparison;

	public void SetComparison(HealthPickup pickup) {
		comparison = pickup;
		compareMarker.SetActive(pickup != null);
	}

	public void OnPress() {
		if (comparison != null)
			NetworkedPlayer.myPlayer.RequestPickup(comparison);
		else
			UIManager.Instance().HealthButtonPressed();
	}
}
