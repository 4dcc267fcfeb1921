using UnityEngine;

/// <summary>
/// The HUD's grenade button, shown while the player carries any, and a marker while the player
/// stands on a grenade. A press takes the grenade stood on, else throws one.
/// </summary>
public class GrenadeSlot : PickupSlot<GrenadePickup> {
	[SerializeField] private GameObject throwButton;

	public void Populate(int count) {
		throwButton.SetActive(count > 0);
	}

	protected override void Use() {
		UIManager.Instance().GrenadeButtonPressed();
	}
}
