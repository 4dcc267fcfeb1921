using UnityEngine;

/// <summary>
/// The HUD's health pack button, shown while the player carries any, and a marker while the player
/// stands on a pack. A press takes the pack stood on, else uses one.
/// </summary>
public class HealthSlot : PickupSlot<HealthPickup> {
	[SerializeField] private GameObject useButton;

	public void Populate(int count) {
		useButton.SetActive(count > 0);
	}

	protected override void Use() {
		UIManager.Instance().HealthButtonPressed();
	}
}
